/*
 * Price and item type enums, plus a static class that holds shared references to platform,
 * analytics, ad and attribution helpers.
 */
using UnityEngine;

namespace PriveLio
{
    public enum PriceType
    {
        Cash,
        Action
    }

    public enum ItemType
    {
        Cash2Item,
        Action2Item
    }

    /// <summary>
    /// Each field is null until some code assigns it, and every reader shares the same instance.
    /// </summary>
    public static class Context
    {
        public static PlatformContext BMPlatform;
        public static UncleBillContext UncleBill;
        public static FlurryHelper Flurry;
        public static DWATTHelper DWATT;
        public static AdManager AdManager;
        public static AppsFlyerManager AppsFlyerHelper;
    }
}
