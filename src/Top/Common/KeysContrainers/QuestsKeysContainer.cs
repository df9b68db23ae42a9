/*
 * Key string for the finished quests record.
 */
namespace Brarorix.Top.Common.KeysContrainers
{
    public static class QuestsKeysContainer
    {
        public const string FinishedQuests = "FinishedQuests";
    }
}
