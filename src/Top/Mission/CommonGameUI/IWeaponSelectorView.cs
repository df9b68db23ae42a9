using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager.UI;

namespace Brarorix.Top.Mission.WeaponSelector
{
    /// <summary>
    /// Panel for choosing the current weapon, opened from the mission HUD.
    /// </summary>
    public interface IWeaponSelectorView : IView, IBean
    {
    }
}
