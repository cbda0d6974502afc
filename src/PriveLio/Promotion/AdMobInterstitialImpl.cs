using UnityEngine;
using System;
using System.Collections.Generic;
using GoogleMobileAds.Api;

namespace PriveLio.Promotion
{
    public class AdMobInterstitialImpl : Interstitial
    {
        private InterstitialAd admob;
        private string interstitialKey;
        private string[] placementID;
        private bool didClicked;
        private string networkAdapterName;

        private string networkInConfig;
        
        private string adNetwork;
        
        private float showInvokeTime;
        
        private string targetZone;
        private bool alBak = false;


        private Status status;
        
        public AdMobInterstitialImpl(string key)
        {
            interstitialKey = key;
            placementID = new string[1] { "none" };
            networkInConfig = "admob";
            adNetwork = "admob";
        }
        
        public AdMobInterstitialImpl(string key, string[] pID)
        {
            interstitialKey = key;
            placementID = pID;
            networkInConfig = "admob";
            adNetwork = "admob";
        }

        public override void Initialize()
        {
            Diagnostics.Debugger.Log("AdMobInterstitialImpl] OnInit()");
        }

        public override bool IsLoadedImpl()
        {
            return (status == Status.Loaded);
        }

        public override bool IsLoadableImpl()
        {
            if(status == Status.None || status == Status.Init)
            {
                return true;
            }
            return false;
        }

        public override void Destroy()
        {
            Diagnostics.Debugger.Log("AdMobInterstitialImpl] Destroy()");
            Diagnostics.Debugger.Assert(admob != null);

            if (admob != null)
            {
                admob.OnAdLoaded -= OnAdLoaded;
                admob.OnAdFailedToLoad -= OnAdFailedToLoad;
                admob.OnAdOpening -= OnAdOpening;
                admob.OnAdClosed -= OnAdClosed;
                admob.OnAdLeavingApplication -= OnAdLeavingApplication;

                admob.Destroy();
                admob = null;
            }
            status = Status.Init;
        }

        public override void Load(Action<bool> adManagerLoadCallback = null)
        {
            if (status == Status.None)
            {
                status = Status.Init;
            }
            else if (!IsLoadable)
            {
                Diagnostics.Debugger.LogWarning("AdMobInterstitialImpl] Load(). Not loadable status : " + status);
                return;
            }

            // An ad left from an earlier load (the 30-second retry may overlap a caller's load) is
            // released before the new one replaces it.
            if (admob != null)
            {
                Destroy();
            }

            status = Status.Loading;
            admob = new InterstitialAd(interstitialKey);

            if (adManagerLoadCallback != null)
            {
                admanagerCallback.OnAdLoad = adManagerLoadCallback;
            }

            admob.OnAdLoaded += OnAdLoaded;
            admob.OnAdFailedToLoad += OnAdFailedToLoad;
            admob.OnAdOpening += OnAdOpening;
            admob.OnAdClosed += OnAdClosed;
            admob.OnAdLeavingApplication += OnAdLeavingApplication;

            admob.LoadAd(CreateAdRequest());
        }

        public override void Show(string zone, Action adManagerShownCallback, Action<bool> adManagerCloseCallback)
        {
            Diagnostics.Debugger.Assert(admob != null, "AdMobInterstitialImpl] OnShow() : admob is null" + status);
            Diagnostics.Debugger.Assert(admob.IsLoaded(), "AdMobInterstitialImpl] OnShow() : admob is not loaded");
#if UNITY_EDITOR
            return;
#endif

            DWATTHelper.logEvent("impression_v3", "chance", zone, networkAdapterName, AdType);
            Diagnostics.Debugger.Log("name = " + networkInConfig + ", networkAdapterName : " + networkAdapterName);
            Diagnostics.Debugger.Log(GetType().Name + "] Interstitial.Show");

            status = Status.Show;
            alBak = AudioListener.pause;
            showInvokeTime = Time.realtimeSinceStartup;
            targetZone = zone;
            admanagerCallback.OnAdShown = adManagerShownCallback;
            admanagerCallback.OnAdClosed = adManagerCloseCallback;


            if (!admob.IsLoaded())
            {
                // Nothing is shown, so the ad is loadable again.
                status = Status.Init;
                TaskManager.DoNextFrame(() =>
                {
                    if (admanagerCallback.OnAdClosed != null)
                    {
                        admanagerCallback.OnAdClosed(false);
                    }
                });
                return;
            }

            admob.Show();
        }

        #region admob event

        private void OnAdLoaded(object sender, EventArgs parm)
        {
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
            Platform.SafeCallback(admanagerCallback.OnAdLoad, true);
            didClicked = false;
            status = Status.Loaded;
            Diagnostics.Debugger.Log("AdMobInterstitialImpl] Interstitial.LResult : success");
            Diagnostics.Debugger.Log("AdMobInterstitialImpl] adapterName : " + networkAdapterName);
        }

        private void OnAdFailedToLoad(object sender, AdFailedToLoadEventArgs parm)
        {
            Destroy();

            Platform.SafeCallback(admanagerCallback.OnAdLoad, false);
            
            Diagnostics.Debugger.Log("AdMobInterstitialImpl] Interstitial.LResult : " + parm.Message);
            TaskManager.DoSecondsAfter(() => {
                status = Status.Init;
                Load();
            }, 30f);
        }

        private void OnAdOpening(object sender, EventArgs parm)
        {
            Diagnostics.Debugger.Log("AdMobInterstitialImpl] OnAdOpening");

            float invokeTime = Time.realtimeSinceStartup - showInvokeTime;

            DWATTHelper.logEvent("impression_v3"
                                , "delay"
                                , targetZone
                                , networkAdapterName
                                , AdType
                                , invokeTime);

            TaskManager.ExecuteOnMainThread(() => {
                AudioListener.pause = true;
                if (admanagerCallback.OnAdShown != null)
                {
                    admanagerCallback.OnAdShown();
                }
            });
        }

        private void OnAdClosed(object sender, EventArgs parm)
        {
            Diagnostics.Debugger.Log("AdMobInterstitialImpl] OnAdClosed");
            Diagnostics.Debugger.Log(GetType().Name + "] Interstitial.Close clicked : " + didClicked.ToString());

            TaskManager.ExecuteOnMainThread(() => {
                DWATTHelper.logEvent("impression_v3"
                    , (didClicked ? "success" : "fail")
                    , targetZone
                    , networkAdapterName
                    , AdType);

                if (didClicked)
                {
                    AppsFlyer.trackRichEvent("af_ad_clicked",
                        new Dictionary<string, string>() { { "af_ad_type", "interstitial" }, { "af_ad_network", networkAdapterName }, { "af_ad_zone", targetZone } });
                }
                status = Status.Init;
                AudioListener.pause = alBak;
                if (admanagerCallback.OnAdClosed != null)
                {
                    admanagerCallback.OnAdClosed(didClicked);
                }
                if (admob != null)
                {
                    Destroy();
                }
                Load();
            });
        }

        private void OnAdLeavingApplication(object sender, EventArgs parm)
        {
            Diagnostics.Debugger.Log("AdMobInterstitialImpl] OnAdLeavingApplication");
            didClicked = true;
        }
        #endregion

        private AdRequest CreateAdRequest()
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
    }
}
