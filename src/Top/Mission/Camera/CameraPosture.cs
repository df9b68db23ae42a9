using UnityEngine;

namespace Brarorix.Top.Mission.Camera
{
    /// <summary>
    /// Position and rotation of the camera; behaviours keep and change their own instances.
    /// </summary>
    public class CameraPosture
    {
        public Vector3 position;
        public Quaternion rotation;

        public CameraPosture(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        public CameraPosture(CameraPosture other)
        {
            this.position = other.position;
            this.rotation = other.rotation;
        }

        public void Set(Vector3 newPosition, Quaternion newRotation)
        {
            this.position = newPosition;
            this.rotation = newRotation;
        }

        /// <summary>
        /// A new posture between from and to; the speeds are the lerp factors, 1 reaches to at once.
        /// </summary>
        public static CameraPosture Lerp(CameraPosture from, CameraPosture to, float positionSpeed, float rotationSpeed)
        {
            return new CameraPosture(Vector3.Lerp(from.position, to.position, positionSpeed),
                Quaternion.Slerp(from.rotation, to.rotation, rotationSpeed));
        }
    }
}
