/*
 * Mediation client contract that passes GDPR consent as string key-value pairs.
 */
namespace GoogleMobileAds.Common.Mediation.InMobi
{
    using System.Collections.Generic;

    public interface IInMobiClient
    {
        void UpdateGDPRConsent(Dictionary<string, string> consentObject);
    }
}
