namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Represents the positions used for <c>BannerViews</c> without using explicit x/y coordinates.
    /// </summary>
    public enum AdPosition
    {
        /// <summary>
        /// Top is 0, so an unset AdPosition field means Top.
        /// </summary>
        Top = 0,
        Bottom = 1,
        TopLeft = 2,
        TopRight = 3,
        BottomLeft = 4,
        BottomRight = 5,
        Center = 6,
    }
}
