/*
 * Key strings for the ad-free flag and the full-screen ad switch-off time.
 */
namespace Brarorix.Top.Common.KeysContrainers
{
    public static class AdsKeysContainer
    {
        public const string IsAdsFree = "IsAdsFree";
        public const string FullScreenAdsSwitchOffTime = "FullScreenAdsSwitchOffTime";
    }
}
