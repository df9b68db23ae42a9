/*
 * Map info for a quest with a list of reward items; Rewards is a plain field, null on a default
 * struct, and copies share one list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Brarorix.Top.Mission.RewardUI;

namespace Brarorix.Top.Global.Map
{
    public struct QuestRewardMapInfo : IBaseMapInfo
    {
        public string Name { get; set; }
        public Sprite IconSprite { get; set; }
        public string Description { get; set; }

        public List<RewardItem> Rewards;
    }
}
