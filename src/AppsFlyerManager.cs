using PriveLio;
using UnityEngine;

/// <summary>
/// The AppsFlyer helper on the platform object (Context.AppsFlyerHelper). CampaignName is the
/// install's campaign as AppsFlyer's conversion data names it; "none" until it does (always here,
/// where no conversion data arrives).
/// </summary>
public class AppsFlyerManager : MonoBehaviour
{
    public static string CampaignName = "none";

    void Awake()
    {
        Context.AppsFlyerHelper = this;
    }
}
