/*
 * Places the camera Distance back along a direction given from outside through LookOnDirection,
 * measured from a horizontally rotated Offset point on the target. It uses no input and no easing.
 * When the dummy reports an obstruction, the camera is moved forward along its view by
 * obstacleOffset. OnActivate must run first to set the dummy and both posture buffers.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.Camera.Behaviour
{
    public class HardControllThirdPersonCameraBehaviour : MonoBehaviour, ICameraBehaviour
    {
        public Vector3 Offset;
        public float Distance;

        private ICameraDummy dummy;
        private Transform targetTransform;
        private CameraPosture postureToCheck;
        private CameraPosture newPosture;
        private float obstacleOffset;
        /// <summary>
        /// Starts as zero and changes only through LookOnDirection, so the view stays fixed between
        /// calls to it.
        /// </summary>
        private Vector3 direction;

        public CameraPosture ProceedCameraPosture(Transform target, CameraPosture currentPosture, Vector2 input,
            bool useRawInput = false)
        {
            Quaternion currentCameraRot = Quaternion.LookRotation(direction);
            Vector3 rotatedOffset = (currentCameraRot * Vector3.back * Distance);
            Vector3 currentOffset = target.transform.position + GetOffset(currentCameraRot);
            Vector3 newCameraCurrentPos = currentOffset + rotatedOffset;
            postureToCheck.position = newCameraCurrentPos;
            postureToCheck.rotation = currentCameraRot;

            dummy.SetPosture(postureToCheck);

            if (dummy.PostureIsClear(currentOffset, out obstacleOffset))
            {
                newPosture.position = postureToCheck.position;
            }
            else
            {
                // Example: an obstacleOffset of 2 moves the camera 2 units along its view toward
                // the offset point.
                newPosture.position = postureToCheck.position + currentCameraRot * Vector3.forward * obstacleOffset;
            }

            newPosture.rotation = currentCameraRot;

            // Returns the same posture object each call; the next call overwrites it.
            return newPosture;
        }

        public string GetName()
        {
            return CameraBehaviourNames.HardControllThirdPersonCameraBehaviourName;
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
            targetTransform = target;
        }

        public void SetTargetBounds(Vector3 center, Vector3 bounds)
        {
        }

        public void SetConfig(string configName, bool onActivate)
        {
        }

        public float GetSpeedMultipler()
        {
            return 1f;
        }

        public bool IsNeedAimAssist()
        {
            return false;
        }

        public void LookOnDirection(Vector3 newDirection)
        {
            direction = newDirection;
        }

        /// <summary>
        /// Right stays horizontal because LookRotation adds no roll. Forward is flattened without
        /// renormalising, so a pitched view shortens the z part of Offset.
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
