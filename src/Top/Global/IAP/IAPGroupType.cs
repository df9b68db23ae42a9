/*
 * Purchase groups with explicit values spaced by 100; None is zero, so default(IAPGroupType) is
 * None.
 */
namespace Brarorix.Top.Global.IAP
{
    public enum IAPGroupType
    {
        None             = 0,
        OneTimeOffer     = 100,
        FirstTimePurchase = 200,
        LevelReward      = 300,
    }
}
