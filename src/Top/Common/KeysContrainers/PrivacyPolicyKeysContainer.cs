/*
 * Key string for the privacy policy acceptance flag.
 */
namespace Brarorix.Top.Common.KeysContrainers
{
    public static class PrivacyPolicyKeysContainer
    {
        public const string PrivacyPolicyAcceptedKey = "PrivacyPolicyAcceptedKey";
    }
}
