// Stand-in for Google Mobile Ads Unity plugin: BannerView, a banner that loads, shows and hides (nothing is drawn).
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class BannerView
    {
        readonly string adUnitId;
        bool loaded;
        bool destroyed;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        /// <summary>
        /// This stub never raises OnAdOpening, OnAdClosed or OnAdLeavingApplication; the plugin
        /// raises them when the user taps the banner and when the opened ad closes.
        /// </summary>
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.adUnitId = adUnitId;
            Debug.Log("GoogleMobileAds: new BannerView(" + adUnitId + ", " + adSize + ", " + position + ")");
        }

        public void LoadAd(AdRequest request)
        {
            AdNetwork.Request("BannerView", adUnitId, request,
                () =>
                {
                    if (destroyed) return;
                    loaded = true;
                    if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
                },
                (reason) =>
                {
                    if (destroyed) return;
                    if (OnAdFailedToLoad != null) OnAdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = reason });
                });
        }

        public void Show()
        {
            Debug.Log("GoogleMobileAds: BannerView.Show()");
        }

        public void Hide()
        {
            Debug.Log("GoogleMobileAds: BannerView.Hide()");
        }

        public void Destroy()
        {
            Debug.Log("GoogleMobileAds: BannerView.Destroy()");
            destroyed = true;
        }

        public string MediationAdapterClassName()
        {
            return loaded ? AdNetwork.AdapterClassName : null;
        }
    }
}
