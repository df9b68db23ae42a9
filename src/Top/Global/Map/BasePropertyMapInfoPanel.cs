/*
 * Extends the base repaint for property infos, adding income and period text after the shared
 * fields.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brarorix.Top.Global.Map
{
    public abstract class BasePropertyMapInfoPanel : BaseMapInfoPanel
    {
        [SerializeField] 
        private Text incomeText;
        [SerializeField] 
        private Text periodText;

        public override void RepaintPanel(IBaseMapInfo mapInfo)
        {
            base.RepaintPanel(mapInfo);
            // This cast throws InvalidCastException for infos that don't implement
            // IPropertyMapInfo, such as the mission structs.
            var property = (IPropertyMapInfo) mapInfo;

            incomeText.text = property.Income.ToString();
            periodText.text = property.Period.ToString();
        }
    }
}
