/*
 * View contract with the same SetControllType signature as ICarUIController, taking a
 * UIVehicleControlType.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager.UI;
using Brarorix.Top.Global.MenuUI.Options.Common;

namespace Brarorix.Top.Mission.CarUI
{
    public interface ICarView : IView, IBean
    {
        void SetControllType(UIVehicleControlType type);
    }
}
