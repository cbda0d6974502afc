using GoogleMobileAds.Api;
using System;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// IAdLoader client interface.
    /// </summary>
    public interface IAdLoaderClient
    {
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        // Currently, only Custom Template ad is supported.
        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        /// <summary>
        /// The outcome arrives only through the two events above, so subscribe before calling.
        /// </summary>
        void LoadAd(AdRequest request);
    }
}
