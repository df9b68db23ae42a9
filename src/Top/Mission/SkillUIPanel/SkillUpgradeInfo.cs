    /*
     * One upgrade step with its Level, incValue and Price; SkillInfoPanel shows its Price.
     */
    using UnityEngine;

namespace Brarorix.Top.Mission.SkillUIPanel
{
    public class SkillUpgradeInfo
    {
        public int Level;
        public float incValue;
        public int Price;
    }
}
