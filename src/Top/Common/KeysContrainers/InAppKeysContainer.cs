/*
 * Key strings for purchased in-app items and timed purchase expiry.
 */
namespace Brarorix.Top.Common.KeysContrainers
{
    public static class InAppKeysContainer
    {
        public const string PurchasedIAPs = "PurchasedIAPs";
        public const string TimedIAPsExpireTime = "TimedIAPsExpireTime";
    }
}
