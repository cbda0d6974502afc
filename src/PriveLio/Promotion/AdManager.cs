/*
 * Wraps an AdMob BannerView behind the Banner base class, tracking load progress in a status value
 * and the caller's wish to show it in a separate flag. Initialize creates the view and hooks its
 * events, Load requests an ad, Show and Hide toggle it, and Destroy unhooks and releases it;
 * Reload runs Destroy, Initialize and Load in that order. Load results go to the OnAdLoad callback
 * of admanagerCallback, and clicks and leaving the app go to analytics with a network name worked
 * out at load time.
 */
using GoogleMobileAds.Api;
using System;
using UnityEngine;

namespace PriveLio.Promotion
{
    public class AdManagerCallbackListener
    {
        // 로딩 성공 여부
        public Action<bool> OnAdLoad = null;
        // 광고 노출 여부
        public Action OnAdShown = null;
        // 광고 닫기 여부, 광고 닫기 시 항상 호출됨. 버튼 사용 on/off를 완료 상태로 하기 위해선 true.
        public Action<bool> OnAdClosed = null;
        // Rewarded 보상 여부
        public Action<bool> OnRewarded = null;
    }

    public class AdMobBannerImpl : Banner
    {
        /// <summary>
        /// IsLoadableImpl depends on this order, treating None and Init as loadable by comparing
        /// with Init.
        /// </summary>
        enum Status { None, Init, Loading, Loaded, Show }

        bool onBottom = false;
        /// <summary>
        /// Whether the caller wants the banner shown; it is kept apart from status, so a banner can
        /// be loaded while hidden.
        /// </summary>
        bool visible = false;
        string adMobId = null;
        string networkInConfig = null;
        string networkAdapterName = null;

        BannerView admob = null;

        AdMobBannerImpl.Status status = Status.None;

        public AdMobBannerImpl(bool bannerOnBottom, string adMobId)
        {
            this.onBottom = bannerOnBottom;
            this.adMobId = adMobId;
        }

        /// <summary>
        /// networkInConfig names the ad network for reporting; the other constructor leaves it
        /// null.
        /// </summary>
        public AdMobBannerImpl(string network, bool bannerOnBottom, string adMobId)
        {
            this.networkInConfig = network;
            this.onBottom = bannerOnBottom;
            this.adMobId = adMobId;
        }

        public override bool IsVisibleImpl()
        {
            return ((admob != null) && (visible == true));
        }

        public override bool IsLoadableImpl()
        {
            // In practice true only after Initialize has built a view and before any Load has
            // started.
            return (admob != null) && (status <= Status.Init);
        }

        public override bool IsLoadedImpl()
        {
            return (admob != null) && (status == Status.Loaded);
        }

        public override int GetBannerHeightInPixel()
        {
            int height = NativeInterface.GetBannerHeightInPixel(AdSize.SmartBanner);
            Diagnostics.Debugger.Log("AdMobBannerImpl] GetBannerHeightInPixelImpl :" + height);
            return height;
        }

        /// <summary>
        /// Rebuilds the view and loads again. A load callback set earlier stays on
        /// admanagerCallback and hears the new result.
        /// </summary>
        public override void Reload()
        {
            if (admob == null)
            {
                Diagnostics.Debugger.Log("AdMobBannerImpl] Reload() : admob instance is null");
                return;
            }

            Destroy();
            Initialize();
            Load();
        }
        
        public override void Initialize()
        {
            // The view is built only once; a repeated call only resets status to None.
            if (admob == null)
            {
                admob = new BannerView(adMobId, AdSize.SmartBanner, onBottom ? AdPosition.Bottom : AdPosition.Top);
                admob.OnAdLoaded += OnAdLoaded;
                admob.OnAdFailedToLoad += OnAdFailedToLoad;
                admob.OnAdOpening += OnAdOpening;
                admob.OnAdClosed += OnAdClosed;
                admob.OnAdLeavingApplication += OnAdLeavingApplication;
            }

            status = Status.None;
        }

        public override void Load(Action<bool> callback = null)
        {
            Diagnostics.Debugger.Assert(admob != null);

            if (admob == null)
            {
                Diagnostics.Debugger.Log("AdMobBannerImpl] Load : Banner Instance is null");
                return;
            }

            if (callback != null)
                admanagerCallback.OnAdLoad = callback;

            status = Status.Loading;

            admob.LoadAd(CreateAdRequest());
        }

        public override void Show()
        {
            Diagnostics.Debugger.Assert(admob != null);

            if (admob == null)
            {
                return;
            }


            Diagnostics.Debugger.Log("AdMobBannerImpl] Banner.Show");
            // Native Show and Hide run only when visibility actually changes, while the flag
            // always records the caller's wish.
            if (visible == false)
            {
                admob.Show();
            }
            status = Status.Show;
            visible = true;
        }
        
                public override void Hide()
        {
            Diagnostics.Debugger.Assert(admob != null);

            if (admob == null)
            {
                return;
            }

            Diagnostics.Debugger.Log("AdMobBannerImpl] OnHide");
            if (visible == true)
            {
                admob.Hide();
            }
            visible = false;
        }

        public override void Destroy()
        {
            Diagnostics.Debugger.Log("AdMobBannerImpl] OnDestroy");

            if (admob == null)
            {
                return;
            }

            // Hiding first leaves visible false, so a banner rebuilt by Reload stays hidden until
            // Show is called.
            Hide();


            // Clean up banner before reusing
            admob.OnAdLoaded -= OnAdLoaded;
            admob.OnAdFailedToLoad -= OnAdFailedToLoad;
            admob.OnAdOpening -= OnAdOpening;
            admob.OnAdClosed -= OnAdClosed;
            admob.OnAdLeavingApplication -= OnAdLeavingApplication;

            admob.Destroy();
            admob = null;

            status = Status.Init;
        }

        GoogleMobileAds.Api.AdRequest CreateAdRequest()
        {
            AdRequest.Builder builder = new AdRequest.Builder();
            
            // Outside the EU no extra is added. Inside it, the AdMob "npa" extra is "0" with
            // consent and "1" without.
            if (Platform.IsEU())
            {
                if(Platform.IsGDPRAgreed)
                {
                    builder.AddExtra("npa", "0");
                }
                else
                {
                    builder.AddExtra("npa", "1");
                }
            }

            return builder.Build();
        }

        void OnAdLoaded(object sender, EventArgs args)
        {
            // For a configured network other than admob, the configured name is reported. For
            // admob, the serving mediation adapter class is reported, or "unknown" if it gives
            // none. A null networkInConfig also takes the first branch, so the name stays null.
            if (networkInConfig != "admob")
            {
                networkAdapterName = networkInConfig;
            }
            else
            {
                networkAdapterName = admob.MediationAdapterClassName();
                if (string.IsNullOrEmpty(networkAdapterName))
                {
                    networkAdapterName = "unknown";
                }
            }

            // A freshly loaded banner is hidden again unless the caller has asked to show it.
            if (visible == false)
            {
                admob.Hide();
            }

            Platform.SafeCallback(admanagerCallback.OnAdLoad, true);

            status = Status.Loaded;
            Diagnostics.Debugger.Log("AdMobBannerImpl] Banner.LResult : success");
            Diagnostics.Debugger.Log("AdMobBannerImpl] adapterName : " + networkAdapterName);
        }

        void OnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            Platform.SafeCallback(admanagerCallback.OnAdLoad, false);

            Diagnostics.Debugger.Log("AdMobBannerImpl] Banner.LResult : " + args.Message);
        }

        void OnAdOpening(object sender, EventArgs args)
        {
            Diagnostics.Debugger.Assert(sender == admob, "sender not match");
            Diagnostics.Debugger.Log("AdMobBannerImpl] OnAdOpening");
        }

        void OnAdClosed(object sender, EventArgs args)
        {
            Diagnostics.Debugger.Assert(sender == admob, "sender not match");
            Diagnostics.Debugger.Log("AdMobBannerImpl] OnAdClosed");
            // On the main thread, reports the event both as a banner impression and as an
            // af_ad_clicked event with the banner type, network and zone.
            TaskManager.ExecuteOnMainThread(() =>
                {
                    DWATTHelper.logEvent("impression_v3", "success", "banner", networkAdapterName, AdManager.AdType.BANNER);
                    // start af_ad_clicked
                    String eventName = "af_ad_clicked";
                    var eventValue = new System.Collections.Generic.Dictionary<string, string>();
                    eventValue.Add("af_ad_type", "banner");
                    eventValue.Add("af_ad_network", networkAdapterName);
                    eventValue.Add("af_ad_zone", "banner");
                    AppsFlyer.trackRichEvent(eventName, eventValue);
                });
        }

        void OnAdLeavingApplication(object sender, EventArgs args)
        {
            Diagnostics.Debugger.Assert(sender == admob, "sender not match");
            Diagnostics.Debugger.Log("AdMobBannerImpl] OnAdLeavingApplication" + " - AdapterClassName : " + networkAdapterName);

            // Logs leaving the app from the banner as a delayed impression with value 0, then sets
            // the "click" recover point.
            DWATTHelper.logEvent("impression_v3", "delay", "banner", networkAdapterName, AdManager.AdType.BANNER, 0f);
            Platform.SetRecoverPoint("click");
        }
    }
}
