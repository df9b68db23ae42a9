/*
 * Declares the tank UI controller call that picks which vehicle control panel the tank view shows.
 */
using Brarorix.Top.Common.PanelManager.UI;
using Brarorix.Top.Global.MenuUI.Options.Common;
using Brarorix.Top.Mission.CommonGameUI;

namespace Brarorix.Top.Mission.TankUI
{
    public partial interface ITankUIController : IUIController
    {
        public void SetControllType(UIVehicleControlType type);
    }
}
