/*
 * Keeps one interstitial ad loaded at a time. It is requested on Start, and whenever it closes,
 * fails to load or sends the user out of the app, the old ad object is destroyed and a fresh
 * request begins. Callers show it with showInterstitial and may register one close callback, which
 * runs after the reload has started.
 */
using GoogleMobileAds.Api;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TestBanner : MonoBehaviour
{
    private BannerView bannerView;
    private InterstitialAd interStitialView;

    void Start()
    {
        this.RequestInterstitial();
    }

    private UnityEngine.Events.UnityAction onCloseInterstitial;
    /// <summary>
    /// Replaces any earlier callback; only one is held at a time.
    /// </summary>
    public void SetOnCloseInterstitialCallback(UnityEngine.Events.UnityAction i_Action)
    {
        onCloseInterstitial = i_Action;
    }
    public void ClearOnCloseInterstitialCallback()
    {
        onCloseInterstitial = null;
    }
    
    private void RequestBanner()
    {
        // Keeps a second call from creating another banner while one exists.
        if (bannerView != null)
        {
            return;
        }
        string adUnitId = "ca-app-pub-0000000000000000/0000000000"; //Banner ID
        
        bannerView = new BannerView(adUnitId, AdSize.Banner, AdPosition.Bottom);

        AdRequest request = new AdRequest.Builder().Build();
        bannerView.LoadAd(request);

    }

    private void RequestInterstitial()
    {
        // Returns early while an ad object exists, so each handler must null the field before
        // calling this to get a new request.
        if (interStitialView != null)
        {
            return;
        }
        string adUnitId = "ca-app-pub-0000000000000000/1111111111";

        interStitialView = new InterstitialAd(adUnitId);

        AdRequest request = new AdRequest.Builder().Build();

        // Called when an ad request failed to load.
        interStitialView.OnAdFailedToLoad += OnInterstitialFailedToLoad;
        // Called when the interstitial ad is closed.
        interStitialView.OnAdClosed += OnInterstitialClosed;
        // Called when the ad click caused the user to leave the application.
        interStitialView.OnAdLeavingApplication += OnInterstitialLeftApplication;

        // Load the interstitial with the request.
        interStitialView.LoadAd(request);
    }

    public void showInterstitial()
    {
        if (interStitialView != null)
        {
            // Does nothing if the ad has not finished loading; the show request is not queued.
            if (interStitialView.IsLoaded())
            {
                interStitialView.Show();
            }
        }
    }

    private void OnInterstitialClosed(object sender, EventArgs args)
    {
        if (interStitialView != null)
        {
            interStitialView.Destroy();
            // Nulling here lets the following RequestInterstitial pass its guard and build a new
            // ad.
            interStitialView = null;
        }
        RequestInterstitial();

        if (onCloseInterstitial != null)
        {
            onCloseInterstitial();
        }
    }

    private void OnInterstitialFailedToLoad(object sender, EventArgs args)
    {
        if (interStitialView != null)
        {
            interStitialView.Destroy();
            interStitialView = null;
        }
        RequestInterstitial();
    }

    private void OnInterstitialLeftApplication(object sender, EventArgs args)
    {
        if (interStitialView != null)
        {
            interStitialView.Destroy();
            interStitialView = null;
        }
        RequestInterstitial();
    }

    /// <summary>
    /// Releases both ad objects when this component is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        
        if (bannerView != null)
        {
            bannerView.Destroy();
            bannerView = null;
        }

        if (interStitialView != null)
        {
            interStitialView.Destroy();
            interStitialView = null;
        }
    }
}
