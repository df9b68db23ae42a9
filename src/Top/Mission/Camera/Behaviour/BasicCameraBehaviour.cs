/*
 * Places the camera at a fixed world offset from the target on each call, aims it at an offset
 * point on the target, and eases the returned posture toward the latest posture the dummy reported
 * clear. The dummy serves both as the obstacle probe and as the source of the previous aim
 * position. OnActivate must therefore run before ProceedCameraPosture to set the dummy and both
 * posture buffers, and OnDeactivate nulls them again.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.Camera.Behaviour
{
    public class BasicCameraBehaviour : MonoBehaviour, ICameraBehaviour
    {
        public float PositionLerpSpeed = 1f;
        public float RotationLerpSpeed = 1f;
        public Vector3 TargetOffset;
        public Vector3 CameraOffset;

        private ICameraDummy dummy;
        private Transform targetTransform;
        private CameraPosture lastValidPosture;
        private CameraPosture postureToCheck;
        private float obstacleOffset;
        private RaycastHit hitInfo;

        public CameraPosture ProceedCameraPosture(Transform target, CameraPosture currentPosture, Vector2 input,
            bool useRawInput = false)
        {
            // Both offsets are world-space, so the target's rotation is ignored: with the target
            // at the origin, TargetOffset (0,1.5,0) and CameraOffset (0,0,-5), the camera goes to
            // (0,1.5,-5).
            Vector3 newPos = target.position + TargetOffset + CameraOffset;
            // The aim direction is measured from the dummy's current position, which is the
            // posture set on the previous call, so the rotation trails the new position by one
            // call.
            Vector3 newDir = target.position + TargetOffset - dummy.GetPosture().position;
            Quaternion newRot;

            // LookRotation needs a non-zero direction, so when the dummy sits exactly on the aim
            // point the target's own rotation is used.
            if (newDir != Vector3.zero)
            {
                newRot = Quaternion.LookRotation(newDir, Vector3.up);
            }
            else
            {
                newRot = target.rotation;
            }

            postureToCheck.Set(newPos, newRot);
            dummy.SetPosture(postureToCheck);

            // When the check fails, lastValidPosture keeps its old value, so the camera keeps
            // easing toward the last clear posture instead of following behind the obstacle.
            if (dummy.PostureIsClear(target.position + TargetOffset, out obstacleOffset))
            {
                lastValidPosture.position = postureToCheck.position;
                lastValidPosture.rotation = postureToCheck.rotation;
            }

            return CameraPosture.Lerp(currentPosture, lastValidPosture, PositionLerpSpeed, RotationLerpSpeed);
        }

        public string GetName()
        {
            return CameraBehaviourNames.BasicCameraName;
        }

        public void OnActivate(CameraBehaviourReferences references, Transform target = null)
        {
            dummy = references.CameraDummy;
            postureToCheck = new CameraPosture(dummy.GetPosture());
            lastValidPosture = new CameraPosture(dummy.GetPosture());
        }

        public void OnDeactivate()
        {
            dummy = null;
            postureToCheck = null;
            lastValidPosture = null;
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
            return RotationLerpSpeed;
        }

        public bool IsNeedAimAssist()
        {
            return false;
        }
        public void LookOnDirection(Vector3 newDirection)
        {
            
        }
    }
}
