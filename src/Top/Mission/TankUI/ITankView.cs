/*
 * View contract for the tank screen; SetControllType passes it a UIVehicleControlType.
 */
using Brarorix.Top.Common.PanelManager.UI;
using Brarorix.Injectro.Core;
using Brarorix.Top.Global.MenuUI.Options.Common;

namespace Brarorix.Top.Mission.TankUI
{
    public interface ITankView : IView, IBean
    {
        void SetControllType(UIVehicleControlType type);
    }
}
