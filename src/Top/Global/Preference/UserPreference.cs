using Brarorix.Top.Common.KeysContrainers;

namespace Brarorix.Top.Global.Preference
{
    /// <summary>
    /// Preference keys of the player's settings, the same keys the options screen writes.
    /// </summary>
    public static class UserPreference
    {
        public const string CameraSensitivity = OptionsKeysContainer.CameraSensitivityKey;
        public const string UseAimAssist = OptionsKeysContainer.UseAimAssist;
    }
}
