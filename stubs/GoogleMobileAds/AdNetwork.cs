// Stand-in for Google Mobile Ads Unity plugin: the ad server a request goes to; it reaches no network and answers on a later frame.
using System;
using Stubs.Services;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    internal static class AdNetwork
    {
        // Adapter name the plugin reports for an ad the AdMob network served itself.
        internal const string AdapterClassName = "com.google.ads.mediation.admob.AdMobAdapter";

        // An ad is served unless the device is offline or the request names no ad unit;
        // the answer comes as loaded() or failed(reason) on a later frame.
        internal static void Request(string kind, string adUnitId, AdRequest request, Action loaded, Action<string> failed)
        {
            Debug.Log("GoogleMobileAds: " + kind + ".LoadAd(" + adUnitId + ", " + request + ")");
            string error = null;
            if (string.IsNullOrEmpty(adUnitId))
            {
                error = "Invalid request";
            }
            else if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                error = "Network Error";
            }
            ServiceCallbacks.Post(() =>
            {
                if (error == null)
                {
                    loaded();
                }
                else
                {
                    failed(error);
                }
            });
        }
    }
}
