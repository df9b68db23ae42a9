/*
 * Control choices for tanks and vehicles; the explicit values survive any reordering of members.
 */
namespace Brarorix.Top.Global.MenuUI.Options.Common
{
    public enum UITankControlType
    {
        CameraDependent = 0,
        VehicleDependend = 100,
    }

    public enum UIVehicleControlType
    {
        Joystick = 0,
        Buttons = 1,
    }
}
