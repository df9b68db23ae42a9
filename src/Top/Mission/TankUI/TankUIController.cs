/*
 * Keeps the tank view's control panel in step with the vehicle control type. PostResolved runs
 * after the global control manager is resolved. It subscribes to control-type change events and
 * applies the current type at once, so the view is correct before any change event arrives.
 */
using Brarorix.Top.Common.EventController;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager.UI;
using Brarorix.Top.Global.MenuUI.Options.Common;

using Brarorix.Top.Mission.VehicleControl;

namespace Brarorix.Top.Mission.TankUI
{
    [Singleton, PostResolveDependency(typeof(IVehicleGlobalControlManager))]
    public class TankUIController : BaseUIController, ITankUIController, IPostResolved
    {
        [Inject] private ITankView view;
        [Inject] private IVehicleGlobalControlManager vehicleGlobalControlManager;
        
        public void SetControllType(UIVehicleControlType type)
        {
            view.SetControllType(type);
        }

        public void PostResolved()
        {
            vehicleGlobalControlManager.AddListener<VehicleControllChangeEvent>(ControllTypeChanged, EventContextType.Scene);
            SetControllType(vehicleGlobalControlManager.GetCurrentControlType());
        }

        private void ControllTypeChanged(VehicleControllChangeEventParametrs e)
        {
            SetControllType(e.NewType);
        }
    }
}
