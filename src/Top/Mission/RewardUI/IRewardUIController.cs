/*
 * UI controller contract that shows a reward screen for a given list of reward items.
 */
using System.Collections.Generic;
using Brarorix.Top.Common.PanelManager.UI;
using Brarorix.Injectro.Core;

namespace Brarorix.Top.Mission.RewardUI
{
    public interface IRewardUIController : IUIController, IBean
    {
        void ShowReward(List<RewardItem> items);
    }
}
