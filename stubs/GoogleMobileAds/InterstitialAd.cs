// Stand-in for Google Mobile Ads Unity plugin: InterstitialAd, a full-screen ad that loads once and, shown, opens and is closed.
using System;
using Stubs.Services;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class InterstitialAd
    {
        readonly string adUnitId;
        bool loaded;
        bool served;
        bool destroyed;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            AdNetwork.Request("InterstitialAd", adUnitId, request,
                () =>
                {
                    if (destroyed) return;
                    loaded = true;
                    served = true;
                    if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
                },
                (reason) =>
                {
                    if (destroyed) return;
                    if (OnAdFailedToLoad != null) OnAdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = reason });
                });
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        // The ad is used up when shown; the viewer closes it without clicking.
        public void Show()
        {
            Debug.Log("GoogleMobileAds: InterstitialAd.Show() loaded=" + loaded);
            if (!loaded || destroyed) return;
            loaded = false;
            // Both events come in one callback here, with no time on screen; the plugin raises
            // OnAdClosed only when the user dismisses the ad, and may raise
            // OnAdLeavingApplication, which this stub never does.
            ServiceCallbacks.Post(() =>
            {
                if (destroyed) return;
                if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
                if (destroyed) return;
                if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
            });
        }

        public void Destroy()
        {
            Debug.Log("GoogleMobileAds: InterstitialAd.Destroy()");
            destroyed = true;
            loaded = false;
        }

        public string MediationAdapterClassName()
        {
            return served ? AdNetwork.AdapterClassName : null;
        }
    }
}
