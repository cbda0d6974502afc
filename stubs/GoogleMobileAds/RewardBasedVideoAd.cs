// Stand-in for Google Mobile Ads Unity plugin: RewardBasedVideoAd, the one rewarded video that loads and, shown, plays to its reward and is closed.
using System;
using Stubs.Services;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class RewardBasedVideoAd
    {
        static RewardBasedVideoAd instance;

        bool loaded;
        bool served;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdCompleted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public static RewardBasedVideoAd Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new RewardBasedVideoAd();
                }
                return instance;
            }
        }

        RewardBasedVideoAd()
        {
        }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            if (loaded)
            {
                Debug.Log("GoogleMobileAds: RewardBasedVideoAd.LoadAd(" + adUnitId + ") ignored, a video is already loaded");
                return;
            }
            AdNetwork.Request("RewardBasedVideoAd", adUnitId, request,
                () =>
                {
                    loaded = true;
                    served = true;
                    if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
                },
                (reason) =>
                {
                    if (OnAdFailedToLoad != null) OnAdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = reason });
                });
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        // The video is used up when shown; the viewer watches it to the end, is rewarded and closes it.
        public void Show()
        {
            Debug.Log("GoogleMobileAds: RewardBasedVideoAd.Show() loaded=" + loaded);
            if (!loaded) return;
            loaded = false;
            ServiceCallbacks.Post(() =>
            {
                if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
                if (OnAdCompleted != null) OnAdCompleted(this, EventArgs.Empty);
                // The Reward is built with no arguments here, where the plugin fills in the type
                // and amount set for the ad unit.
                if (OnAdRewarded != null) OnAdRewarded(this, new Reward());
                if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
            });
        }

        public string MediationAdapterClassName()
        {
            return served ? AdNetwork.AdapterClassName : null;
        }
    }
}
