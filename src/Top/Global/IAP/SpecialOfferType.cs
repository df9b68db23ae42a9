/*
 * Offer highlight styles; Disabled is zero, so it is the default value.
 */
namespace Brarorix.Top.Global.IAP
{
    public enum SpecialOfferType
    {
        Disabled = 0,
        GreenBg = 100,
        YellowBg = 200,
        BlueBg = 300
    }
}
