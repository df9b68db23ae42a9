/*
 * Circles the camera automatically around an offset point on the target, at a fixed radius and
 * vertical angle, ignoring input. The returned posture is eased toward the result. When the dummy
 * reports an obstruction, the camera is moved along its view by obstacleOffset. OnActivate must
 * run first to set the dummy and both posture buffers.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.Camera.Behaviour
{
    public class OrbitCameraBehaviour : MonoBehaviour, ICameraBehaviour
    {
        public float OrbitRadius = 10f;
        public float UpRotationSpeed = 10f;
        public float VerticalAngle = 30f;
        public float PositionLerpSpeed = 1f;
        public float RotationLerpSpeed = 1f;

        public bool DebugMode;

        [Space(10)] public Vector3 TargetOffset;

        private ICameraDummy dummy;
        private Transform targetTransform;
        private CameraPosture lastValidPosture;
        private CameraPosture postureToCheck;
        private float obstacleOffset;
        private RaycastHit hitInfo;
        /// <summary>
        /// Grows by UpRotationSpeed per second with no wrapping; at 10 per second it advances about
        /// 0.17 in a 60 fps frame.
        /// </summary>
        private float currentAlphaAngle;

        public CameraPosture ProceedCameraPosture(Transform target, CameraPosture currentPosture, Vector2 input,
            bool useRawInput = false)
        {
            Vector3 offsettedTargetPos = target.position + TargetOffset;

            currentAlphaAngle += UpRotationSpeed * Time.deltaTime;

            // VerticalAngle stays fixed while alpha grows, so the camera stays on a circle of
            // OrbitRadius around the offset point.
            Vector3 newPos = offsettedTargetPos +
                             CameraUtils.RotatedDir(Vector3.back, VerticalAngle, currentAlphaAngle) *
                             OrbitRadius;

            // The aim is taken from postureToCheck as left by the previous call, so the rotation
            // trails the position by one call. If the two points coincide, the target's rotation
            // is used, because LookRotation needs a non-zero vector.
            Vector3 newDir = offsettedTargetPos - postureToCheck.position;
            Quaternion newRot;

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

            if (dummy.PostureIsClear(offsettedTargetPos, out obstacleOffset))
            {
                lastValidPosture.position = postureToCheck.position;
            }
            else
            {
                if (DebugMode)
                {
                    Debug.DrawLine(hitInfo.point, offsettedTargetPos, Color.blue, 0.1f);
                    Debug.DrawLine(hitInfo.point,
                        hitInfo.point + (offsettedTargetPos - hitInfo.point).normalized * dummy.GetSize(), Color.black,
                        0.2f);
                }

                // Moves from newPos along the checked view by obstacleOffset; for example, an
                // offset of 4 gives 4 units. The dummy's size is not added here, unlike in the
                // controllable orbit.
                lastValidPosture.position = newPos + (postureToCheck.rotation * Vector3.forward * obstacleOffset);
            }

            // Copied whether or not the check passed, so the rotation always follows the orbit.
            lastValidPosture.rotation = postureToCheck.rotation;

            return CameraPosture.Lerp(currentPosture, lastValidPosture, PositionLerpSpeed, RotationLerpSpeed);
        }

        public string GetName()
        {
            return CameraBehaviourNames.OrbitCameraName;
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
