namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Specifies native ad type.
    /// </summary>
    public enum NativeAdType
    {
        /// <summary>
        /// Specifies custom template native ad format. Receiving custom template
        /// native ads will only work if you have specified custom native formats in
        /// your AdLoader.
        /// </summary>
        CustomTemplate,
    }
}
