// Stand-in for the Google Mobile Ads plug-in (an ad service, not rebuilt here), completing what
// src/GoogleMobileAds holds: an interstitial loads at once and Show raises OnAdClosed as if the
// player closed it; a banner only records that it is shown.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition { Bottom }

    public class AdFailedToLoadEventArgs : EventArgs { }

    public class CustomNativeEventArgs : EventArgs { }

    public class InterstitialAd
    {
        bool loaded;

        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request) => loaded = true;

        public bool IsLoaded() => loaded;

        /// <summary>Shows the loaded ad, which the player closes at once.</summary>
        public void Show()
        {
            if (!loaded)
            {
                return;
            }
            loaded = false;
            UnityEngine.Debug.Log("Interstitial ad shown and closed");
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        public void Destroy() => loaded = false;
    }

    public class BannerView
    {
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }

        public void LoadAd(AdRequest request) => UnityEngine.Debug.Log("Banner ad shown");

        public void Destroy() { }
    }
}
