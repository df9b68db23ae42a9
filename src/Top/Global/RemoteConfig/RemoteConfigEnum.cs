/*
 * Names the remote config parameters and the value types a parameter can have.
 */
namespace Brarorix.Top.Global.RemoteConfig
{
    public enum RemoteConfigParameterName
    {
        /// <summary>
        /// Leading zeros do not make C# literals octal, so 008 is 8, 020 is 20 and 060 is 60;
        /// values run 0 to 8, then step by 10 from 20.
        /// </summary>
        MobHealth                   = 000,
        MobDamage                   = 001,
        MobQuantity                 = 002,
        CameraAcceleration          = 003,
        CameraFlinch                = 004,
        AudienceNumber              = 005,
        IsSystemLanguage            = 006,
        IsAutoAttack                = 007,
        RewardAdsTime               = 008,
        GameplayStatusUpdateTime    = 020,
        MediumQualityFPSThreshold   = 030,
        HighQualityFPSThreshold     = 040,
        UltraQualityFPSThreshold    = 050,
        ApplyResolutionScale        = 060,
    }
    
    public enum RemoteConfigParameterType
    {
        /// <summary>
        /// Types run 0 to 3 in declaration order.
        /// </summary>
        String      = 000,
        Long        = 001,
        Double      = 002,
        Boolean     = 003,
    }
}
