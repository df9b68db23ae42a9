/*
 * Data for the three-tier mission panel; copying the struct copies only the Rewards array
 * reference, so copies share one array.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brarorix.Top.Global.Map
{
    public struct MissionMultiRewardMapInfo : IBaseMapInfo
    {
        public string Name { get; set; }
        public Sprite IconSprite { get; set; }
        public string Description { get; set; }

        public int[] Rewards { get; set; }
        public MultiRewardType RewardType { get; set; }
    }
}
