namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Specify the native ad type.
    /// </summary>
    public enum NativeAdType
    {
        /// <summary>
        /// This is the only member, so it is also the default value.
        /// </summary>
        CustomTemplate = 0,
    }
}
