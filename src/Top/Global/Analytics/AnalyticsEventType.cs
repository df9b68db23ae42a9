/*
 * Analytics event types with explicit numeric values.
 */
namespace Brarorix.Top.Global.Analytics
{
    public enum AnalyticsEventType
    {
        Disabled = 0,
        Played10Seconds = 1,
        SessionStart = 2,

        /// <summary>
        /// Value 3 is unused, between SessionStart at 2 and RetentionDay0 at 4.
        /// </summary>
        RetentionDay0 = 4,
        RetentionDay1 = 5,
        RetentionDay7 = 6,
        RetentionDay30 = 7,
        RetentionUserReturn = 8,

        InAppOpen = 9,
        PayingUser = 10,
        InAppBuy = 11,

        AdsFSStart = 12,
        AdsRWStart = 13,
        AdsRWCallback = 14,

        QuestStart = 15,

        QuestDone = 100,

        /// <summary>
        /// Values do not follow declaration order: TimeInGame2m is 26 while TimeInGame5m is 18, so
        /// numeric order is not chronological.
        /// </summary>
        TimeInGame20s = 16,
        TimeInGame1m = 17,
        TimeInGame2m = 26,
        TimeInGame3m = 27,
        TimeInGame5m = 18,
        TimeInGame10m = 29,
        TimeInGame15m = 19,
        TimeInGame30m = 20,
        TimeInGame1h = 21,
        TimeInGame2h = 22,
        TimeInGame8h = 23,
        TimeInGame24h = 24,
        TimeInGame48h = 25,

        GamePlayStatus = 30,
        FNormal020 = 40,
        FNormal20p = 50,
        FPS = 55,

        AudienceNumber = 60,
        TutorialSkipped = 61,
        ShopOpen = 70,
    }
}
