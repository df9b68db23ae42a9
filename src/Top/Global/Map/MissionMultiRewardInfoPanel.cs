/*
 * Shows a mission with three reward tiers. After the shared fields it writes each tier's amount
 * and shows a money icon for money rewards.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Brarorix.Top.Global.Map
{
    [Serializable]
    public class MissionMultiRewardInfoPanel : BaseMapInfoPanel
    {
        private const int RewardsLevelCount = 3;

        [SerializeField] 
        private Text[] rewardsTexts;
        [SerializeField] 
        private Image[] moneyIcons;

        public override void RepaintPanel(IBaseMapInfo mapInfo)
        {
            base.RepaintPanel(mapInfo);
            // Unboxes the struct, so any other info type throws InvalidCastException.
            var rewardInfo = (MissionMultiRewardMapInfo) mapInfo;

            // Rewards, rewardsTexts and moneyIcons all need at least three entries, or the loop
            // throws.
            for (int i = 0; i < RewardsLevelCount; i++)
            {
                var rewardAmount = rewardInfo.Rewards[i];
                // An amount of 250 shows as "250xp" for Experience. For Money it shows as "250"
                // with the icon on, and other types show the bare number with the icon off.
                var suffix = rewardInfo.RewardType == MultiRewardType.Experience ? "xp" : "";
                rewardsTexts[i].text = rewardAmount + suffix;
                moneyIcons[i].gameObject.SetActive(rewardInfo.RewardType == MultiRewardType.Money);
            }
        }
    }
}
