/*
 * Keeps two sensor child transforms under this object, in edit mode as well as play mode. On each
 * enable, any sensor that is still unassigned gets a new named child GameObject. Because the
 * serialized fields keep these references, later enables reuse the existing children instead of
 * creating more.
 */
using Brarorix.Top.Mission.Vehicle.Car;
using UnityEngine;

namespace Brarorix.Top.Common.GameUtils.CarUtils
{
    [ExecuteInEditMode]
    public class SmartCarInfoViewer : MonoBehaviour
    {
        public LayerMask terrain;
        public CarInfo carInfo;
        public Transform carModelInstance;
        [SerializeField] private Color avoidLeftSensorColor = Color.yellow;
        [SerializeField] private Color avoidSensorColor = Color.cyan;
        [SerializeField] private Transform avoidLeftSensor;
        [SerializeField] private Transform avoidRightSensor;

        private void OnEnable()
        {
            if (avoidLeftSensor == null)
            {
                avoidLeftSensor = new GameObject("avoidLeftSensor").transform;
                avoidLeftSensor.SetParent(transform);
            }

            if (avoidRightSensor == null)
            {
                avoidRightSensor = new GameObject("avoidRightSensor").transform;
                avoidRightSensor.SetParent(transform);
            }
        }
        
        private void OnDrawGizmos()
        {
        }
    }
}
