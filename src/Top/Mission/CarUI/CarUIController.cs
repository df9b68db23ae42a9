/*
 * Keeps the car view's control panels in step with the vehicle control type. It is a singleton
 * whose dependencies resolve after the vehicle control manager's. In PostResolved it first
 * subscribes to control-change events for the scene context, then pushes the current type at once,
 * so the view is right before any change is raised.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.PanelManager.UI;
using Brarorix.Top.Global.MenuUI.Options.Common;
using Brarorix.Top.Mission.VehicleControl;
using UnityEngine;
using UnityEngine.UI;

namespace Brarorix.Top.Mission.CarUI
{
    [Singleton]
    [PostResolveDependency(typeof(IVehicleGlobalControlManager))]
    public class CarUIController : BaseUIController, ICarUIController, IPostResolved
    {
        [Inject]
        private ICarView view;
        
        [Inject]
        private IVehicleGlobalControlManager vehicleGlobalControlManager;

        public void SetControllType(UIVehicleControlType type)
        {
            view.SetControllType(type);
        }

        public void PostResolved()
        {
            // Each change event forwards its new type to the view through SetControllType.
            vehicleGlobalControlManager.AddListener<VehicleControllChangeEvent>(ControllTypeChanged, EventContextType.Scene);
            SetControllType(vehicleGlobalControlManager.GetCurrentControlType());
        }

        private void ControllTypeChanged(VehicleControllChangeEventParametrs e)
        {
            SetControllType(e.NewType);
        }
    }
}
