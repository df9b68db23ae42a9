/*
 * View contract for the reward panel: Clear empties it, and AddRewardItem adds one item per call.
 */
using Brarorix.Top.Common.PanelManager.UI;
using Brarorix.Injectro.Core;
namespace Brarorix.Top.Mission.RewardUI
{
    public interface IRewardView : IView, IBean
    {
        void Clear();
        void AddRewardItem(RewardItem item);
    }
}
