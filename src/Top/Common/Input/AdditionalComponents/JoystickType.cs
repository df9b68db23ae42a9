/*
 * Joystick axis modes; Both is 0, Horizontal is 1 and Verticle is 2.
 */
namespace Brarorix.Top.Common.Input.AdditionalComponents
{
    public enum JoystickType
    {
        Both = 0,
        Horizontal,
        Verticle
    }
}
