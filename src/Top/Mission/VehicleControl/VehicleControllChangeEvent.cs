/*
 * Marker event type raised when the vehicle control scheme changes.
 */
using Brarorix.Top.Common.EventController;

namespace Brarorix.Top.Mission.VehicleControl
{
    public class VehicleControllChangeEvent : BaseEvent { }
}
