/*
 * Shows a native ad banner from one of two networks, picked by NativeAdsType and filtered by the
 * per-type flags in G.AdsStates. Awake preloads every enabled type, though only the Facebook path
 * actually loads anything. Show hides all frames first. It then either asks G.Ads for an AdMob
 * native ad, and falls through to Facebook if that fails, or waits for the Facebook ad to finish
 * loading before revealing the bottom frame. Hide, which also runs from OnDisable, disposes a
 * Facebook ad once it has been shown and starts loading a fresh one for the next Show.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using AudienceNetwork;

public class NativeAdsView : MonoBehaviour {

    public GameObject TopAdsFrame;
    public GameObject BottomAdsFrame;
    public GameObject BottomAdsContents;
    public Image Icon;
    public Text MessageText;
    public Text SubMessageText;
    public Button ActionButton;
    public Text ActionButtonText;

    public NativeAdsType Type { get; private set; }

    private NativeAdsType[] _types;

#region Facebook Ads Part
    private NativeAd _fbNativeAd;
    private string _facebookAdsPlace;
    /// <summary>
    /// Null while a Facebook load is pending, false after a load error, and true only once the icon
    /// image has also loaded.
    /// </summary>
    private bool? _isFacebookAdsLoaded;
    private bool _isFacebookAdsShown;
#endregion

    void Awake()
    {
        Debug.Log("NativeAdsView Awake");
        _types = Enum.GetValues(typeof(NativeAdsType)) as NativeAdsType[];
        this.Load ();
    }

    void OnDisable()
    {
        Debug.Log("NativeAdsView OnDisable");
        this.Hide ();
    }

    public void Load()
    {
        _types = Enum.GetValues(typeof(NativeAdsType)) as NativeAdsType[];

        foreach (NativeAdsType type in _types)
        {
            if (G.AdsStates [(int)type] == false)
                continue;

            this.Load (type);
        }
    }

    public void Load(NativeAdsType type)
    {
        switch (type)
        {
        case NativeAdsType.Admob:
            break;

        case NativeAdsType.Facebook:
            this.LoadFacebookAds ();
            break;
        }
    }

    public void LoadFacebookAds()
    {
        Debug.Log ("NativeAdsView Start LoadFacebookAds");
        // An ad that exists but has not been shown, whether still loading or ready, is kept so
        // that a later Show reuses it instead of requesting another.
        if (_fbNativeAd != null && _isFacebookAdsShown == false)
            return;

        Debug.Log ("NativeAdsView Start LoadFacebookAds is valid");
        _isFacebookAdsLoaded = null;
        _isFacebookAdsShown = false;

        _fbNativeAd = new NativeAd ("YOUR_AUDIENCE_NETWORK_PLACEMENT_ID");
        _fbNativeAd.RegisterGameObjectForImpression (gameObject, new Button[] { ActionButton });

        _fbNativeAd.NativeAdDidLoad = () =>
        {
            Debug.Log("Native ad loaded.");
            Debug.Log("Loading images...");

            // _isFacebookAdsLoaded turns true only inside ProcessLoadIcon, so the banner is never
            // revealed before the icon sprite is set.
            this.StartCoroutine(ProcessLoadIcon());

            MessageText.text = _fbNativeAd.Title;
            SubMessageText.text = _fbNativeAd.SocialContext;
            ActionButtonText.text = _fbNativeAd.CallToAction;
        };

        _fbNativeAd.NativeAdDidFailWithError = (string error) =>
        {
            Debug.Log("Native ad failed to load with error: " + error);
            _isFacebookAdsLoaded = false;
        };

        _fbNativeAd.NativeAdWillLogImpression = () =>
        {
            Debug.Log("Native ad logged impression.");
        };

        _fbNativeAd.NativeAdDidClick = () =>
        {
            Debug.Log("Native ad clicked.");
            G.Net.Log_BannerAdClick(NativeAdsType.Facebook, _facebookAdsPlace);
        };

        _fbNativeAd.LoadAd ();
    }

    public void Show(NativeAdsType[] types, string place)
    {
        // Picks the type with the lowest numeric value. The array must not be empty, since Min
        // throws InvalidOperationException on an empty sequence.
        NativeAdsType type = (NativeAdsType)types.Select (p => (int)p).Min ();
        this.Show (type, place);
    }

    public void Show(NativeAdsType type, string place)
    {
        if (G.AdsStates [(int)type] == false)
        {
            // A disabled type falls back to the type one value lower, repeating until an enabled
            // type is found or the lowest value is reached, in which case nothing is shown.
            if ((int)type > 0)
                this.Show ((NativeAdsType)((int)type - 1), place);

            return;
        }

        this.Type = type;

        TopAdsFrame.SetActive (false);
        BottomAdsFrame.SetActive (false);
        BottomAdsContents.SetActive (false);

        switch (this.Type)
        {
        case NativeAdsType.Admob:
            this.ShowAdmobAds (place);
            break;

        case NativeAdsType.Facebook:
            StartCoroutine (ProcessShowFacebookAds (place));
            break;
        }
    }

    void ShowAdmobAds(string place)
    {
        G.Ads.ShowNativeAd(place, (bool result) =>
        {
            if(result == false)
            {
                this.Show(NativeAdsType.Facebook, place);
                return;
            }

            TopAdsFrame.SetActive(true);
        });
    }

    IEnumerator ProcessLoadIcon()
    {
        yield return StartCoroutine (_fbNativeAd.LoadIconImage (_fbNativeAd.IconImageURL));
        Debug.Log ("Images loaded.");

        Icon.sprite = _fbNativeAd.IconImage;

        _isFacebookAdsLoaded = true;
    }

    IEnumerator ProcessShowFacebookAds(string place)
    {
        Debug.Log ("NativeAdsView Start ProcessShowFacebookAds");
        this._facebookAdsPlace = place;

        // Load keeps an unshown ad, so this waits on the preloaded one, or creates a new ad if the
        // current one was already shown.
        this.Load (NativeAdsType.Facebook);
        while (this._isFacebookAdsLoaded != true)
        {
            // A failed load ends the wait with both bottom frames still hidden.
            if (this._isFacebookAdsLoaded == false)
                yield break;

            yield return null;
        }

        Debug.Log ("NativeAdsView Show ProcessShowFacebookAds");

        BottomAdsFrame.SetActive(true);
        BottomAdsContents.SetActive(true);
        this._isFacebookAdsShown = true;
    }

    public void Hide()
    {
        Debug.Log ("NativeAdsView Hide");
        G.Ads.HideNativeAd();

        // Only an ad that was revealed is thrown away; an unshown preloaded ad survives Hide.
        if (this._isFacebookAdsShown)
        {
            if (this._fbNativeAd != null)
            {
                this._fbNativeAd.Dispose ();
                this._fbNativeAd = null;
            }

            this.Load (NativeAdsType.Facebook);
        }

        BottomAdsFrame.SetActive(false);
        TopAdsFrame.SetActive(false);
    }
}
