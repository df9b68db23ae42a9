/*
 * Payload of a vehicle control change event: the newly selected control type.
 */
using UnityEngine;
using Brarorix.Top.Global.MenuUI.Options.Common;

namespace Brarorix.Top.Mission.VehicleControl
{
    public struct VehicleControllChangeEventParametrs
    {
		public UIVehicleControlType NewType;
    }
}
