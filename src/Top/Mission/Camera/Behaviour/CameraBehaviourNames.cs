/*
 * Holds the string keys that the camera behaviours return from GetName and that callers pass to
 * the camera manager's SetMode to choose a behaviour. Some values differ from their field names,
 * for example ThirdPersonVehicleWithGunCameraName, so callers should compare against these fields
 * rather than typed literals.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.Camera.Behaviour
{
    public class CameraBehaviourNames : MonoBehaviour
    {
        public static string HardFollowName = "HardFollowBehaviour";
        public static string BasicCameraName = "BasicCameraBehaviour";
        public static string OrbitCameraName = "OrbitCameraBehaviour";
        public static string ControllableOrbitCameraName = "ControllableOrbitCameraBehaviour";
        public static string ThirdPersonCameraName = "ThirdPersonCameraBehaviour";
        public static string HardControllThirdPersonCameraBehaviourName = "HardControllThirdPersonCameraBehaviour";
        public static string ThirdPersonCarCameraName = "ThirdPersonCarCameraBehaviour";
        public static string DialogCameraName = "DialogCameraBehaviour";
        public static string SwimmingCameraName = "SwimmingCameraBehaviour";
        public static string CarInWaterCameraName = "CarInWaterCameraName";
        public static string ThirdPersonVehicleWithGunCameraName = "ThirdPersonTankCameraBehaviour";
        public static string FreeFallCameraName = "FreeFallCameraBehaviour";
    }
}
