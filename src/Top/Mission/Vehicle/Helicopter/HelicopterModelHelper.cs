/*
 * Component on the helicopter model prefab that holds inspector references. These are the simple,
 * complex and blade collider parts, collision routers, blade transforms, seat, gun fire points and
 * a sensor. The presenter reads it after taking the model from the pool.
 */
using UnityEngine;

using Brarorix.Top.Mission.UniversalDialing.CollisionEnter;

namespace Brarorix.Top.Mission.Vehicle.Helicopter
{
    public class HelicopterModelHelper : MonoBehaviour
    {
        public VehiclePart SimpleBody;
        public VehiclePart ComplexBody;
        public VehiclePart BladeBody;
        /// <summary>
        /// Each router's receiver is set to the presenter in Setup and cleared in DeInit.
        /// </summary>
        public CollisionEnterRouter[] CollisionEnterRouters;
        public Transform BladeBig;
        public Transform BladeSmall;
        public float BladeRotationSpeed;

        /// <summary>
        /// Exposed read-only through getters, unlike the public fields above.
        /// </summary>
        [SerializeField] private Transform sitPosition;
        [SerializeField] private Transform[] machineGunFirePoints;
        [SerializeField] private Transform[] launchGunFirePoints;
        [SerializeField] private HelicopterSensor sensor;
        public Transform GetSitPosition()
        {
            return sitPosition;
        }

        public Transform[] GetMachineGunFirePoints()
        {
            return machineGunFirePoints;
        }
        public Transform[] GetLaunchGunFirePoints()
        {
            return launchGunFirePoints;
        }

        public HelicopterSensor GetSensor()
        {
            return sensor;
        }
    }
}
