/*
 * Data for the single-reward panel: the shared map fields plus the reward's display name and icon.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brarorix.Top.Global.Map
{
    public struct MissionSingleRewardMapInfo : IBaseMapInfo
    {
        public string Name { get; set; }
        public Sprite IconSprite { get; set; }
        public string Description { get; set; }

        public string RewardName { get; set; }
        public Sprite RewardIcon { get; set; }
    }
}
