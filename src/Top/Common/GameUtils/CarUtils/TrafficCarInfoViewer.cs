/*
 * Shows the sensor boxes and radii stored on a CarInfo asset as scene gizmos, in edit mode as well
 * as play mode. OnEnable makes sure four named child transforms exist. OnDrawGizmos moves each of
 * them to its CarInfo offset, draws a wire box in that sensor's frame, and then draws the rear
 * point and the checkpoint radius as world-space spheres. OnEnable must run before drawing,
 * because drawing writes to those transforms.
 */
using Brarorix.Top.Mission.Vehicle.Car;
using UnityEngine;

namespace Brarorix.Top.Common.GameUtils.CarUtils
{
    [ExecuteInEditMode]
    public class TrafficCarInfoViewer : MonoBehaviour
    {
        public LayerMask terrain;
        public CarInfo carInfo;
        public Transform carModelInstance;
        [SerializeField] private Color fullStopForwardSensorColor = Color.blue;
        [SerializeField] private Color fullStopLeftSensorColor = Color.yellow;
        [SerializeField] private Color fullStopRightSensorColor = Color.cyan;
        [SerializeField] private Color decelerationForwardSensorColor = Color.red;
        [SerializeField] private Transform fullStopForwardSensor;
        [SerializeField] private Transform fullStopLeftSensor;
        [SerializeField] private Transform fullStopRightSensor;
        [SerializeField] private Transform decelerationForwardSensor;

        /// <summary>
        /// Each unassigned sensor gets a new child; the serialized references stop later enables
        /// from adding duplicates.
        /// </summary>
        private void OnEnable()
        {
            if (fullStopForwardSensor == null)
            {
                fullStopForwardSensor = new GameObject("fullStopForwardSensor").transform;
                fullStopForwardSensor.SetParent(transform);
            }

            if (fullStopLeftSensor == null)
            {
                fullStopLeftSensor = new GameObject("fullStopLeftSensor").transform;
                fullStopLeftSensor.SetParent(transform);
            }

            if (fullStopRightSensor == null)
            {
                fullStopRightSensor = new GameObject("fullStopRightSensor").transform;
                fullStopRightSensor.SetParent(transform);
            }

            if (decelerationForwardSensor == null)
            {
                decelerationForwardSensor = new GameObject("decelerationForwardSensor").transform;
                decelerationForwardSensor.SetParent(transform);
            }
        }

        private void OnDrawGizmos()
        {
            var savedMatrix = Gizmos.matrix;
            // Draws only when both references are set. Unity's bool conversion treats destroyed
            // objects as false, and carModelInstance serves only as this condition.
            if (carModelInstance && carInfo)
            {
                // The offset is applied in this object's local space and moves the child in the
                // scene.
                fullStopForwardSensor.localPosition = carInfo.fullStopForwardSensorOffset;
                // The matrix uses the sensor's world position and rotation with unit scale, so the
                // box turns with the car but ignores parent scale. Drawing at zero centres the box
                // on the sensor.
                Gizmos.matrix = Matrix4x4.TRS(fullStopForwardSensor.transform.position, fullStopForwardSensor.transform.rotation, Vector3.one);
                Gizmos.color = fullStopForwardSensorColor;
                // Half extents are doubled to a full size; for example, (1, 0.5, 2) draws a 2 × 1
                // × 4 box.
                Gizmos.DrawWireCube(Vector3.zero, carInfo.fullStopForwardSensorHalfExtends * 2f);
                
                fullStopLeftSensor.localPosition = carInfo.fullStopLeftSensorOffset;
                Gizmos.matrix = Matrix4x4.TRS(fullStopLeftSensor.transform.position, fullStopLeftSensor.transform.rotation, Vector3.one);
                Gizmos.color = fullStopLeftSensorColor;
                Gizmos.DrawWireCube(Vector3.zero, carInfo.fullStopLeftSensorHalfExtends * 2f);
                
                fullStopRightSensor.localPosition = carInfo.fullStopRightSensorOffset;
                Gizmos.matrix = Matrix4x4.TRS(fullStopRightSensor.transform.position, fullStopRightSensor.transform.rotation, Vector3.one);
                Gizmos.color = fullStopRightSensorColor;
                Gizmos.DrawWireCube(Vector3.zero, carInfo.fullStopRightSensorHalfExtends * 2f);
                
                decelerationForwardSensor.localPosition = carInfo.decelerationForwardSensorOffset;
                Gizmos.matrix = Matrix4x4.TRS(decelerationForwardSensor.transform.position, decelerationForwardSensor.transform.rotation, Vector3.one);
                Gizmos.color = decelerationForwardSensorColor;
                Gizmos.DrawWireCube(Vector3.zero, carInfo.decelerationForwardSensorHalfExtends * 2f);

                // Restores the world matrix so the spheres below are placed in world space.
                Gizmos.matrix = savedMatrix;
                Gizmos.color = Color.magenta;
                // Marks the point rearOffset units behind the car along its backward axis; an
                // offset of 2 puts the 0.5-radius sphere 2 units behind.
                Gizmos.DrawWireSphere(transform.position - transform.forward * carInfo.rearOffset, 0.5f);

                Gizmos.color = Color.magenta;
                Gizmos.DrawWireSphere(transform.position, carInfo.checkPointDetectionRadius);
            }
            // Also covers the path where nothing was drawn.
            Gizmos.matrix = savedMatrix;
        }
    }
}
