/*
 * UI controller contract for the skill panel: it responds to category selection, skill selection
 * and skill upgrades, and the category defaults to SkillPower when omitted.
 */
using Brarorix.Top.Common.PanelManager.UI;
using Brarorix.Injectro.Core;
using Brarorix.Top.Global.Shop;

namespace Brarorix.Top.Mission.SkillUIPanel
{
    public interface ISkillUIController : IUIController, IBean, IPostResolved
    {
        void OnSkillCategorySelect(ShopCategory category=ShopCategory.SkillPower);
        void OnSkillSelect(string skillName);
        void OnSkillUpgrade(SkillInfo skillInfo);
    }
}
