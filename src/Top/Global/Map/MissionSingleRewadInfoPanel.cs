/*
 * Shows a mission with one named reward: the shared fields first, then the reward's name and icon.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Brarorix.Top.Global.Map
{
    [Serializable]
    public class MissionSingleRewadInfoPanel : BaseMapInfoPanel
    {
        [SerializeField] 
        private Image rewardIconImage;
        [SerializeField] 
        private Text rewardNameText;

        public override void RepaintPanel(IBaseMapInfo mapInfo)
        {
            base.RepaintPanel(mapInfo);
            // Unboxing throws InvalidCastException unless the info is a
            // MissionSingleRewardMapInfo.
            var rewardInfo = (MissionSingleRewardMapInfo) mapInfo;

            rewardNameText.text = rewardInfo.RewardName;
            rewardIconImage.sprite = rewardInfo.RewardIcon;
        }
    }
}
