/*
 * Key strings for player options: volume channels, camera sensitivity, language, player name,
 * consumables, quality, vehicle controls and aim assist.
 */
namespace Brarorix.Top.Common.KeysContrainers
{
    public static class OptionsKeysContainer
    {
        public const string SoundVolumeKey = "SoundVolume";
        public const string MusicVolumeKey = "MusicVolume";
        public const string EffectVolumeKey = "EffectVolume";
        public const string VoicesVolumeKey = "VoicesVolume";
        public const string RadioVolumeKey = "RadioVolume";
        public const string CameraSensitivityKey = "CameraSensitivity";
        /// <summary>
        /// The value differs from the constant name: it is LocalizationCurrentLanguage.
        /// </summary>
        public const string CurrentLanguage = "LocalizationCurrentLanguage";
        public const string PlayerName = "PlayerName";
        public const string AutoUseConsumables = "AutoUseConsumables";
        /// <summary>
        /// Unlike the volume keys, the value itself ends in Key, as IsTankInputsAboutCameraKey's
        /// does.
        /// </summary>
        public const string QualitySettingsIndexKey = "QualitySettingsIndexKey";
        public const string VehicleControlType = "VehicleControlType";
        public const string IsTankInputsAboutCameraKey = "IsTankInputsAboutCameraKey";
        public const string UseAimAssist = "UseAimAssist";
    }
}
