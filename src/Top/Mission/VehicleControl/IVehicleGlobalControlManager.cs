/*
 * Holds the selected vehicle control type through a setter and a getter, and acts as the event
 * controller for vehicle control change events.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Global.MenuUI.Options.Common;

namespace Brarorix.Top.Mission.VehicleControl
{
    public interface IVehicleGlobalControlManager: IPostResolved, IBean,
		IEventController<VehicleControllChangeEvent, VehicleControllChangeEventParametrs>
    {
		void SetVehicleControlType(UIVehicleControlType controlType);
		UIVehicleControlType GetCurrentControlType();
    }
}
