/*
 * Analytics key strings; most values equal their constant names without the Key suffix, while
 * FirstOpenDateTimePropertyKey uses a separate snake_case property name.
 */
namespace Brarorix.Top.Common.KeysContrainers
{
    public static class AnalyticsKeysContainer
    {
        public const string FirstOpenDateTimeKey = "FirstOpenDateTime";
        public const string FirstOpenDateTimePropertyKey = "top_open_time";
        public const string RetentionDaySentKey = "RetentionDaySent";
        public const string TotalPlayTimeKey = "TotalPlayTime";
        public const string ActorsTracksKey = "ActorsTracks";
    }
}
