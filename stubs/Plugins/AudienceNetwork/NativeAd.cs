// Stand-in for Facebook Audience Network's native ad (AudienceNetwork.NativeAd); the namespace's
// delegate types are in the game's src/AudienceNetwork. Not the real plug-in: a plain .NET
// replacement written from the game's calls. Nothing is fetched or drawn: an ad loads on the next
// frame with placeholder texts and a blank icon, and logs an impression when it has loaded.
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityStubs.Plugins;

namespace AudienceNetwork
{
    public sealed class NativeAd : IDisposable
    {
        bool m_Disposed;

        public NativeAd(string placementId) { }

        public string Title { get; private set; }
        public string SocialContext { get; private set; }
        public string CallToAction { get; private set; }
        public string IconImageURL { get; private set; }
        public Sprite IconImage { get; private set; }

        public Action NativeAdDidLoad { get; set; }
        public Action NativeAdWillLogImpression { get; set; }
        public Action<string> NativeAdDidFailWithError { get; set; }
        public Action NativeAdDidClick { get; set; }

        public void RegisterGameObjectForImpression(GameObject gameObject, Button[] clickableButtons) { }

        public void LoadAd()
        {
            PluginLoop.NextFrame(() =>
            {
                if (m_Disposed) return;
                Title = "Stand-in ad";
                SocialContext = "Nothing is shown";
                CallToAction = "Open";
                IconImageURL = LocalPlayer.PictureUrl;
                NativeAdDidLoad?.Invoke();
                NativeAdWillLogImpression?.Invoke();
            });
        }

        /// <summary>The icon is a blank sprite; it is there at once.</summary>
        public IEnumerator LoadIconImage(string url)
        {
            IconImage = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            yield break;
        }

        public void Dispose()
        {
            m_Disposed = true;
        }
    }
}
