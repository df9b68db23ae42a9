/*
 * UI controller contract that adds one setter for the vehicle control type, with the same
 * signature as the one on ICarView.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager.UI;
using Brarorix.Top.Global.MenuUI.Options.Common;

namespace Brarorix.Top.Mission.CarUI
{
    public interface ICarUIController : IUIController, IBean
    {
        void SetControllType(UIVehicleControlType type);
    }
}
