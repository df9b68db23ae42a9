using UnityEngine;

namespace Brarorix.Top.Mission.Vehicle.Car.Actor.CarPlayerActor.Test
{
    /// <summary>
    /// Camera object of the car actor test scene; the substituted camera manager records here
    /// what the camera follows.
    /// </summary>
    public class CameraDefault : MonoBehaviour
    {
        public Transform TargetLookAt;
    }
}
