    /*
     * Data for one skill as shown in the skill panel: its name, category, type, preview animation,
     * texts, icon, and its ordered list of upgrade steps.
     */
    using Brarorix.Top.Common.Stats;
    using Brarorix.Top.Global.Shop;
    using System.Collections.Generic;
    using UnityEngine;

namespace Brarorix.Top.Mission.SkillUIPanel
{
    public class SkillInfo
    {
        public string Name;
        public ShopCategory Category;
        public StatTypeInfo SkillType;
        public ShopPreviewAnimationInfo ShopPreviewAnim;
        /// <summary>
        /// Index of the next step in upgradeInfos; SkillInfoPanel treats any value at or above
        /// Count as fully upgraded.
        /// </summary>
        public int currentUpgrade;
        public string Caption;
        public string Descr;
        public string PriceLocalized;
        public Sprite Icon;
        public List<SkillUpgradeInfo> upgradeInfos = new List<SkillUpgradeInfo>();
    }
}
