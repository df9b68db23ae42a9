/*
 * Shows a quest's rewards on the map info panel. On each repaint it clears the old reward views
 * and creates one view from the prefab for each reward, passing its icon and amount.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Brarorix.Top.Mission;
using Brarorix.Top.Mission.RewardUI;

namespace Brarorix.Top.Global.Map
{
	[Serializable]
	public class QuestRewadInfoPanel : BaseMapInfoPanel
	{
		[SerializeField] RewardItemView itemViewPrefab;
		[SerializeField] RectTransform contentHolder;

		public override void RepaintPanel(IBaseMapInfo mapInfo)
		{
			base.RepaintPanel(mapInfo);
			var rewardMapInfo = (QuestRewardMapInfo)mapInfo;
			// Old entries are removed first so that views from a previously selected quest do not
			// build up.
			contentHolder.DestroyChildrens();
			foreach (var rewardItem in rewardMapInfo.Rewards)
			{
				var itemView = UnityEngine.Object.Instantiate(itemViewPrefab);
				itemView.Setup(rewardItem.Icon, rewardItem.Amount);
				// Passing false keeps the prefab's local layout values under the content holder
				// instead of keeping its world position.
				itemView.transform.SetParent(contentHolder, false);
			}
		}
	}
}
