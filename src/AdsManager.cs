using System;
using System.Collections;
using GoogleMobileAds.Api;
using UnityEngine;

/// <summary>
/// The game's ads through Google Mobile Ads: rewarded videos (the shop's free items, the roulette, the
/// father's gift), the interstitial of the result scene and the native ad of NativeAdsView. The ad
/// unit ids are the test units.
/// </summary>
public class AdsManager : MonoBehaviour
{
    private const string AppId = "ca-app-pub-3940256099942544~3347511713";
    private const string RewardUnitId = "ca-app-pub-3940256099942544/5224354917";
    private const string InterstitialUnitId = "ca-app-pub-3940256099942544/1033173712";
    private const string NativeUnitId = "ca-app-pub-3940256099942544/2247696110";
    private const float LoadTimeout = 10f;

    private RewardBasedVideoAd _rewardVideo;
    private InterstitialAd _interstitial;
    private NativeExpressAdView _nativeAd;
    private AdSize _nativeAdSize = new AdSize(320, 80);
    private bool _isRewardLoaded;
    private bool _isRewardFailed;
    private bool _isRewardClosed;
    private Reward _reward;

    public void Init()
    {
        MobileAds.Initialize(AppId);
        _rewardVideo = RewardBasedVideoAd.Instance;
        _rewardVideo.OnAdLoaded += (sender, args) => _isRewardLoaded = true;
        _rewardVideo.OnAdFailedToLoad += (sender, args) => _isRewardFailed = true;
        _rewardVideo.OnAdRewarded += (sender, reward) => _reward = reward;
        _rewardVideo.OnAdClosed += (sender, args) => _isRewardClosed = true;
        RequestRewardVideo();
    }

    private void RequestRewardVideo()
    {
        _isRewardLoaded = false;
        _isRewardFailed = false;
        _rewardVideo.LoadAd(new AdRequest.Builder().Build(), RewardUnitId);
    }

    /// <summary>
    /// Shows a rewarded video; the callback gets true and the reward only when it was watched to the
    /// end. isLog sends the ad logs for the place.
    /// </summary>
    public IEnumerator ProcessShowRewardBasedVideo(Action<bool, Reward> callback, string place, bool isLog)
    {
        if (_rewardVideo == null)
            Init();
        if (!_isRewardLoaded)
            RequestRewardVideo();

        var timeout = Time.unscaledTime + LoadTimeout;
        while (!_isRewardLoaded && !_isRewardFailed && Time.unscaledTime < timeout)
            yield return null;

        if (!_isRewardLoaded)
        {
            Debug.Log("AdsManager: rewarded video not loaded for " + place);
            callback(false, null);
            RequestRewardVideo();
            yield break;
        }

        if (isLog)
            G.Net.Log_RewardAdStart(place);
        _reward = null;
        _isRewardClosed = false;
        _rewardVideo.Show();
        while (!_isRewardClosed)
            yield return null;

        var watched = _reward != null;
        if (watched && isLog)
            G.Net.Log_RewardAdSuccess(place);
        callback(watched, _reward);
        RequestRewardVideo();
    }

    public void LoadInterstitialAd()
    {
        if (_interstitial != null)
            _interstitial.Destroy();
        _interstitial = new InterstitialAd(InterstitialUnitId);
        _interstitial.LoadAd(new AdRequest.Builder().Build());
    }

    /// <summary>
    /// Shows the loaded interstitial; closed (if given) runs when it closes, or at once when there is none.
    /// </summary>
    public void ShowInterstitialAd(Action closed, string place)
    {
        if (_interstitial == null || !_interstitial.IsLoaded())
        {
            if (closed != null)
                closed();
            return;
        }
        Debug.Log("AdsManager: interstitial at " + place);
        _interstitial.OnAdClosed += (sender, args) =>
        {
            if (closed != null)
                closed();
        };
        _interstitial.Show();
    }

    public void InitNativeAd(AdSize adSize, bool isShow)
    {
        _nativeAdSize = adSize;
        if (_nativeAd != null)
            _nativeAd.Destroy();
        _nativeAd = new NativeExpressAdView(NativeUnitId, adSize, AdPosition.Top);
        if (!isShow)
            _nativeAd.Hide();
    }

    /// <summary>
    /// Loads and shows the native ad; result (if given) tells whether it loaded.
    /// </summary>
    public void ShowNativeAd(string place, Action<bool> result = null)
    {
        if (_nativeAd == null)
            InitNativeAd(_nativeAdSize, true);
        _nativeAd.OnAdLoaded += (sender, args) =>
        {
            _nativeAd.Show();
            Debug.Log("AdsManager: native ad at " + place);
            if (result != null)
                result(true);
        };
        _nativeAd.OnAdFailedToLoad += (sender, args) =>
        {
            if (result != null)
                result(false);
        };
        _nativeAd.LoadAd(new AdRequest.Builder().Build());
    }

    public void HideNativeAd()
    {
        if (_nativeAd != null)
            _nativeAd.Hide();
    }
}
