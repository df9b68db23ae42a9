/*
 * Implementers return their own camera FOV controller settings when asked.
 */
namespace Brarorix.Top.Mission.Camera
{
    public interface IFOVControlled
    {
        CameraFovControllerSettings GetCameraFovControllerSettings();
    }
}
