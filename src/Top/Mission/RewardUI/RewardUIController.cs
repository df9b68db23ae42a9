using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager.UI;
using UnityEngine;

namespace Brarorix.Top.Mission.RewardUI
{
    /// <summary>
    /// Controller of the reward pop-up that a completed quest opens.
    /// </summary>
    [Singleton]
    public class RewardUIController : BaseUIController, IRewardUIController
    {
        [Inject] private IRewardView view;

        /// <summary>
        /// Replaces what the pop-up showed before with these items and opens it. A list without
        /// items (a quest that gives only experience) opens nothing.
        /// </summary>
        public void ShowReward(List<RewardItem> items)
        {
            if (items == null || items.Count == 0)
            {
                return;
            }

            view.Clear();
            for (int i = 0; i < items.Count; i++)
            {
                view.AddRewardItem(items[i]);
            }

            view.Open();
        }
    }
}
