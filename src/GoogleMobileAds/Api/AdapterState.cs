namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Denotes the initialization status of an adapter.
    /// </summary>
    public enum AdapterState
    {
        /// <summary>
        /// NotReady is 0, the value an unset AdapterState field holds.
        /// </summary>
        NotReady = 0,
        Ready = 1,
    }
}
