/*
 * View contract that redraws parts of the skill panel: the category buttons, the skill list, a
 * single skill entry and the player info block.
 */
using System.Collections.Generic;
using Brarorix.Top.Common.PanelManager.UI;
using Brarorix.Injectro.Core;
using Brarorix.Top.Global.Shop;

namespace Brarorix.Top.Mission.SkillUIPanel
{
    public interface ISkillView : IView, IBean
    {
        void UpdateCategoryButtons(ShopCategory category);
        void UpdateSkillList(List<SkillInfo> skills);
        void UpdateSkill(SkillInfo item);
        void UpdatePlayerInfo(PlayerInfo info);
    }
}
