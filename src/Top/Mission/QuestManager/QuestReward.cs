using System;

namespace Brarorix.Top.Mission.QuestManager
{
    /// <summary>
    /// One item granted when a quest completes: the info name and the amount.
    /// </summary>
    [Serializable]
    public class QuestReward
    {
        public string RewardName;
        public int Count;
    }
}
