/*
 * Passes the player's GDPR consent choice to two ad networks: the same flag goes to a Chartboost
 * bridge class on the Android side through a static Java call, and to the InMobi mediation adapter
 * as a consent dictionary.
 */
using GoogleMobileAds.Api.Mediation.InMobi;
using System.Collections.Generic;
using UnityEngine;

namespace PriveLio.GDPR.Promotion
{
    public static class GDPRAgreeAdvertisement
    {
        public static void GDPRAgree(bool isAgreed)
        {
            Debug.Log("PriveLio.GDPR.Promotion.GDPRAgreeAdvertisement::GDPRAgree : " + isAgreed);
            GDPRAndroid.GDPRAgree(isAgreed);

            var consentDict = new Dictionary<string, string>();
            consentDict.Add("gdpr_consent_available", "true");
            // InMobi gets the choice as a string, "1" when agreed and "0" otherwise, next to the
            // flag saying consent is present.
            consentDict.Add("gdpr", isAgreed ? "1" : "0");
            InMobi.UpdateGDPRConsent(consentDict);
        }
    }

    public static class GDPRAndroid
    {
        /// <summary>
        /// Created on the first GDPRAgree call and reused by later ones.
        /// </summary>
        private static AndroidJavaClass chartboostInstance = null;
        private static AndroidJavaClass applovinInstance = null;
        private static AndroidJavaClass unityAdsInstance = null;
        private static AndroidJavaClass adColonyInstance = null;
        private static AndroidJavaClass vungleInstance = null;

        public static void GDPRAgree(bool isAgreed)
        {
            if(chartboostInstance == null)
            {
                Debug.Log("GDPR.Promotions :: Create ChartBoost Instance");
                chartboostInstance = new AndroidJavaClass("com.privelio.ads.ChartBoostGDPR");
            }

            chartboostInstance.CallStatic("GDPRAgree", isAgreed);
        }

    }

}
