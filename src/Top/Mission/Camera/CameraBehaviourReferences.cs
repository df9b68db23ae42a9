using Brarorix.Top.Mission.WaterManager;

namespace Brarorix.Top.Mission.Camera
{
    /// <summary>
    /// What the camera manager hands to a behaviour when it is activated.
    /// </summary>
    public class CameraBehaviourReferences
    {
        public ICameraManager CameraManager { get; }
        public ICameraDummy CameraDummy { get; }
        public IWaterManager WaterManager { get; }

        public CameraBehaviourReferences(ICameraManager cameraManager, ICameraDummy cameraDummy, IWaterManager waterManager)
        {
            CameraManager = cameraManager;
            CameraDummy = cameraDummy;
            WaterManager = waterManager;
        }
    }
}
