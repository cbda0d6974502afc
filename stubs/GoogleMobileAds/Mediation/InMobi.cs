// Stand-in for Google Mobile Ads InMobi mediation adapter: InMobi, which takes the user's GDPR consent for InMobi ads.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GoogleMobileAds.Api.Mediation.InMobi
{
    public class InMobi
    {
        public static void UpdateGDPRConsent(Dictionary<string, string> consentObject)
        {
            Debug.Log("GoogleMobileAds: InMobi.UpdateGDPRConsent(" + string.Join(",", consentObject.Select(e => e.Key + "=" + e.Value)) + ")");
        }
    }
}
