using UnityEngine;
using System;
using System.Collections.Generic;
using GoogleMobileAds.Api;

namespace PriveLio.Promotion
{
    public class AdMobVideoImpl : Video
    {
        private RewardBasedVideoAd admob;
        private float showInvokeTime;

        private string videoKey;
        private string[] placementID;

        private string networkAdapterName;

        private string networkInConfig;
        
        private string targetZone;
        
        private bool didClicked;

        private bool isCompleteShow;
        private bool alBak = false;

        private Status status;


        public AdMobVideoImpl(string network, string key)
        {
            videoKey = key;

            placementID = new[] {"none"};
            networkInConfig = network;
            admanagerCallback = new AdManagerCallbackListener();
        }

        public AdMobVideoImpl(string network, string key, string[] pID)
        {
            videoKey = key;
            placementID = pID;
            networkInConfig = network;
            admanagerCallback = new AdManagerCallbackListener();
        }
        
        public override bool IsLoadedImpl()
        {
            Diagnostics.Debugger.Log("AdMobVideoImpl] IsLoaded()");
            return (status == Status.Loaded);
        }
        public override bool IsLoadableImpl()
        {
            Diagnostics.Debugger.Log("AdMobVideoImpl] IsLoadable()");
            if( status == Status.None || status == Status.Init )
            {
                return true;
            }

            return false;
        }

        public override void Destroy()
        {
            Diagnostics.Debugger.Log("AdMobVideoImpl] Destroy()");

            if (admob == null)
            {
                Diagnostics.Debugger.Log("AdMobVideoImpl] Destroy() : admob instance is null" );
                return;
            }
            
            admob.OnAdLoaded -= OnAdLoaded;
            admob.OnAdFailedToLoad -= OnAdFailedToLoad;
            admob.OnAdOpening -= OnAdOpening;
            admob.OnAdClosed -= OnAdClosed;
            admob.OnAdLeavingApplication -= OnAdLeavingApplication;
            admob.OnAdRewarded -= OnAdRewarded;
            
            admob.OnAdCompleted -= OnRewardedVideoCompleted;

            admob = null;
        }

        public override void Initialize()
        {
            Diagnostics.Debugger.Log("AdMobVideoImpl] Initialize()");

            if (admob == null)
            {
                admob = RewardBasedVideoAd.Instance;
                admob.OnAdLoaded += OnAdLoaded;
                admob.OnAdFailedToLoad += OnAdFailedToLoad;
                admob.OnAdOpening += OnAdOpening;
                admob.OnAdClosed += OnAdClosed;
                admob.OnAdLeavingApplication += OnAdLeavingApplication;
                admob.OnAdRewarded += OnAdRewarded;
                
                admob.OnAdCompleted += OnRewardedVideoCompleted;
            }

            status = Status.Init;
        }

        public override bool IsAvailableImpl()
        {
            return admob.IsLoaded();
        }

        public override void Load(Action<bool> adManagerLoadCallback=null)
        {
            Diagnostics.Debugger.Log("AdMobVideoImpl] Load()");
            if( status == Status.None )
            {
                Initialize();
            }

            if( status != Status.Init )
            {
                if (adManagerLoadCallback != null)
                {
                    adManagerLoadCallback(false);
                }
                return;
            }
            
            Diagnostics.Debugger.Assert(admob != null, "AdMobVideoImpl] Load() : admob is null!!!");
            if (admob == null)
            {
                return;
            }

            if (adManagerLoadCallback != null)
            {
                admanagerCallback.OnAdLoad = adManagerLoadCallback;
            }
            
            admob.LoadAd(CreateAdRequest(), videoKey);
        }

        public override void Show(string zone, Action<bool> adManagerRewardedCallback)
        {
            Diagnostics.Debugger.Log("AdMobVideoImpl] Video.Show" );
#if UNITY_EDITOR
            return;
#endif
            DWATTHelper.logEvent("impression_v3", "chance", zone, networkAdapterName, AdType);
	        
            if (adManagerRewardedCallback != null)
            {
                admanagerCallback.OnRewarded = adManagerRewardedCallback;
            }

            if (!IsLoaded)
            {
                if (admanagerCallback.OnAdClosed != null)
                {
                    admanagerCallback.OnAdClosed(false);
                }

                // No video plays, so the caller hears at once that nothing was earned.
                Platform.SafeCallback(admanagerCallback.OnRewarded, false);
                admanagerCallback.OnRewarded = null;
                return;
            }
            
            alBak = AudioListener.pause;
            status = Status.Show;
            AudioListener.pause = true;
            showInvokeTime = Time.realtimeSinceStartup;
            targetZone = zone;
            Context.AdManager.VideoAdShown = true;
            admob.Show();
        }
        
        #region admob event

        protected AdRequest CreateAdRequest()
        {
            var builder = new AdRequest.Builder();
            if (Platform.IsEU())
            {
                if (Platform.IsGDPRAgreed == true)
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

        private void OnAdLoaded(object sender, EventArgs args)
        {
            Diagnostics.Debugger.Log("AdMobVideoImpl] OnAdLoaded");
            status = Status.Loaded;
            didClicked = false;
			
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
            
            DWATTHelper.logEvent("impression_v3", "loaded", "", networkAdapterName, AdType);
            
            if (admanagerCallback.OnAdLoad != null)
            {
                admanagerCallback.OnAdLoad(true);
            }
            Diagnostics.Debugger.Log("AdMobVideoImpl] adapterName : " + networkAdapterName);
        }

        private void OnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            Diagnostics.Debugger.Log("AdMobVideoImpl] OnAdFailedToLoad");
            if (admanagerCallback.OnAdLoad != null)
            {
                admanagerCallback.OnAdLoad(false);
            }
            
            TaskManager.DoSecondsAfter(() =>
            {
                status = Status.Init;
                Load();
            }, 30f);
            Diagnostics.Debugger.Log("AdMobVideoImpl] OnAdFailedToLoad Reason : " + args.Message);
        }

        private void OnAdOpening(object sender, EventArgs args)
        {
            Diagnostics.Debugger.Log("AdMobVideoImpl] OnAdOpening");

            DWATTHelper.logEvent("impression_v3", "delay", targetZone, networkAdapterName, AdType, Time.realtimeSinceStartup - showInvokeTime);
            
            TaskManager.ExecuteOnMainThread(() =>
            {
                Platform.SetRecoverPoint("rewardvideoads");
            });
        }

        void OnAdStarted(object sender, EventArgs args)
        {

        }

        void OnAdClosed(object sender, EventArgs args)
        {   
            Diagnostics.Debugger.Log("AdMobVideoImpl] Video.Close");

            TaskManager.ExecuteOnMainThread(() =>
            {
                DWATTHelper.logEvent("impression_v3"
                                    , (isCompleteShow ? "success" : "fail")
                                    , targetZone
                                    , networkAdapterName
                                    , AdType);

                if (didClicked)
                {
                    AppsFlyer.trackRichEvent("af_ad_clicked",
                        new Dictionary<string, string>() { { "af_ad_type", "rewardvideo" }, { "af_ad_network", networkAdapterName }, { "af_ad_zone", "rewardvideo" } });
                }

                Scene.Unlock();
                
                status = Status.Init;
                AudioListener.pause = alBak;

                if (admanagerCallback.OnRewarded != null)
                {
                    admanagerCallback.OnRewarded(isCompleteShow);
                }

                admanagerCallback.OnRewarded = null;
                isCompleteShow = false;
                didClicked = false;

                Load();
            });
        }

        private void OnAdRewarded(object sender, Reward args)
        {
            Diagnostics.Debugger.Log("AdMobVideoImpl] OnAdRewarded");
            isCompleteShow = true;

        }

        private void OnRewardedVideoCompleted(object sender, EventArgs args)
        {
            Diagnostics.Debugger.Log("AdMobVideoImpl] OnRewardVideoCompleted");
        }

        private void OnAdLeavingApplication(object sender, EventArgs args)
        {
            didClicked = true;
            Diagnostics.Debugger.Log("AdMobVideoImpl] OnAdLeavingApplication");
        }

        #endregion
        
    }
}
