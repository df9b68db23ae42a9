/*
 * Frames the target from its front. The camera looks back along the target's reverse forward,
 * tilted downward, and sits Distance back along that view from a horizontally rotated Offset
 * point. It snaps there on each call with no input, easing or obstacle check. OnActivate must run
 * first to create the posture object, which is returned on every call and overwritten on the next.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.Camera.Behaviour
{
    public class DialogCameraBehaviour : MonoBehaviour, ICameraBehaviour
    {
        public Vector3 Offset;
        public float Distance;

        private ICameraDummy dummy;
        private CameraPosture postureToCheck;
        private CameraPosture newPosture;
        private float obstacleOffset;

        public CameraPosture ProceedCameraPosture(Transform target, CameraPosture currentPosture, Vector2 input,
            bool useRawInput = false)
        {
            // The view vector is -forward minus half of up. For a target facing +Z this gives
            // (0,-0.5,-1), about 27 degrees below horizontal, so the camera ends up in front of
            // the target and above it.
            Quaternion currentCameraRot = Quaternion.LookRotation(-target.forward-Vector3.up*0.5f);
            Vector3 rotatedOffset = (currentCameraRot * Vector3.back * Distance);
            Vector3 currentOffset = target.transform.position + GetOffset(currentCameraRot);
            Vector3 newCameraCurrentPos = currentOffset + rotatedOffset;

            newPosture.position = newCameraCurrentPos;
            newPosture.rotation = currentCameraRot;

            return newPosture;
        }

        public string GetName()
        {
            return CameraBehaviourNames.DialogCameraName;
        }

        public void OnActivate(CameraBehaviourReferences references, Transform target = null)
        {
            dummy = references.CameraDummy;
            newPosture = new CameraPosture(dummy.GetPosture());
            postureToCheck = new CameraPosture(dummy.GetPosture());
        }

        public void OnDeactivate()
        {
            dummy = null;
            postureToCheck = null;
            newPosture = null;
        }

        public void SetNewTarget(Transform target)
        {
        }

        public void SetTargetBounds(Vector3 center, Vector3 bounds)
        {
        }

        public void SetConfig(string configName, bool onActivate)
        {
        }

        public float GetSpeedMultipler()
        {
            return 0;
        }

        public bool IsNeedAimAssist()
        {
            return false;
        }

        /// <summary>
        /// Builds a world offset from Offset. Its x follows the camera's right and its z follows
        /// the camera's forward, both flattened onto the ground, while y stays world-up. Right
        /// stays unit length because LookRotation adds no roll. Forward is not renormalised, so at
        /// this view's pitch the z part is scaled by about 0.89.
        /// </summary>
        private Vector3 GetOffset(Quaternion cameraRotation)
        {
            Vector3 forwardMovementVector = cameraRotation * Vector3.forward;
            forwardMovementVector.y = 0f;

            Vector3 rightMovementVector = cameraRotation * Vector3.right;
            rightMovementVector.y = 0f;

            Vector3 tempOffset = Offset;

            return rightMovementVector * tempOffset.x + Vector3.up * tempOffset.y +
                   forwardMovementVector * tempOffset.z;
        }
    }
}
