// Stand-in for Google Mobile Ads for Unity (GoogleMobileAds.Api). Not the real plug-in: a plain .NET
// replacement written from the game's calls (the scripts and AdsManager). No ad is fetched or drawn:
// an ad loads on the next frame; shown, it opens and closes at once, and a rewarded video reports
// that it was watched to the end (OnAdRewarded before OnAdClosed), so the game's reward paths run.
using System;
using UnityStubs.Plugins;

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Top }

    public class AdSize
    {
        public AdSize(int width, int height) { }
    }

    /// <summary>What a rewarded video gives when it was watched to the end.</summary>
    public class Reward : EventArgs
    {
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class MobileAds
    {
        public static void Initialize(string appId) { UnityEngine.Debug.Log("MobileAds.Initialize " + appId); }
    }

    /// <summary>Stand-in only: the load and show steps that every ad format shares (none fails to load).</summary>
    public abstract class AdBase
    {
        internal bool m_Loaded, m_Destroyed;

        internal AdBase() { }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;

        internal void Load()
        {
            PluginLoop.NextFrame(() =>
            {
                if (m_Destroyed) return;
                m_Loaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        internal void Close(Action beforeClose)
        {
            m_Loaded = false;
            PluginLoop.NextFrame(() =>
            {
                if (m_Destroyed) return;
                beforeClose?.Invoke();
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            });
        }
    }

    public class RewardBasedVideoAd : AdBase
    {
        static readonly RewardBasedVideoAd s_Instance = new RewardBasedVideoAd();

        RewardBasedVideoAd() { }

        public static RewardBasedVideoAd Instance { get { return s_Instance; } }

        public event EventHandler<Reward> OnAdRewarded;

        public void LoadAd(AdRequest request, string adUnitId) { Load(); }

        /// <summary>Watched to the end at once: OnAdRewarded, then OnAdClosed, on the next frame.</summary>
        public void Show()
        {
            if (!m_Loaded) return;
            Close(() => OnAdRewarded?.Invoke(this, new Reward()));
        }
    }

    public class InterstitialAd : AdBase
    {
        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request) { Load(); }
        public bool IsLoaded() { return m_Loaded; }

        public void Show()
        {
            if (m_Loaded) Close(null);
        }

        public void Destroy() { m_Destroyed = true; }
    }

    public class NativeExpressAdView : AdBase
    {
        public NativeExpressAdView(string adUnitId, AdSize adSize, AdPosition position) { }

        public void LoadAd(AdRequest request) { Load(); }
        public void Show() { }
        public void Hide() { }
        public void Destroy() { m_Destroyed = true; }
    }
}
