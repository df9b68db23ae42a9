/*
 * Orbits the camera at a fixed radius around an offset point on the target, with stick input
 * turning two accumulated angles. When the dummy reports an obstruction the camera is pulled
 * forward, and the returned posture is eased toward the result. OnActivate only sets the dummy and
 * the posture buffers, so the angles carry over between activations. OnActivate must run before
 * ProceedCameraPosture.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.Camera.Behaviour
{
    public class ControllableOrbitCameraBehaviour : MonoBehaviour, ICameraBehaviour
    {
        public float OrbitRadius = 10f;
        public float UpRotationMaxSpeed = 60f;
        public float RightRotationMaxSpeed = 60f;
        public float PositionLerpSpeed = 1f;
        public float RotationLerpSpeed = 1f;
        public bool DebugMode;

        [Space(10)] public Vector3 TargetOffset;


        private ICameraDummy dummy;
        private Transform targetTransform;
        private CameraPosture lastValidPosture;
        private CameraPosture postureToCheck;
        private float obstacleOffset;

        /// <summary>
        /// Accumulated orbit angles in the units CameraUtils.RotatedDir takes. Nothing here wraps
        /// or clamps them.
        /// </summary>
        private float currentAlphaAngle;
        private float currentBetaAngle;

        public CameraPosture ProceedCameraPosture(Transform target, CameraPosture currentPosture, Vector2 input, bool useRawInput = false)
        {
            Vector3 offsettedTargetPos = target.position + TargetOffset;

            // Horizontal input drives alpha with its sign flipped, and vertical input drives beta.
            // Example: at speed 60, holding full input for 0.5 s changes an angle by 60 × 0.5 × 1
            // = 30.
            currentAlphaAngle += UpRotationMaxSpeed * Time.deltaTime * -input.x;
            currentBetaAngle += RightRotationMaxSpeed * Time.deltaTime * input.y;

            Vector3 newPos = offsettedTargetPos + CameraUtils.RotatedDir(Vector3.back, currentBetaAngle, currentAlphaAngle) * OrbitRadius;

            // The aim is taken from postureToCheck as left by the previous call, so the rotation
            // trails the new position by one call.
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


            // When obstructed, the camera moves along its forward axis by obstacleOffset plus the
            // dummy's size. Example: an offset of 3 and a size of 0.5 move it 3.5 units.
            if (dummy.PostureIsClear(offsettedTargetPos, out obstacleOffset))
            {
                lastValidPosture.position = dummy.GetPosture().position;
            }
            else
            {
                lastValidPosture.position = dummy.GetPosture().position + (dummy.GetPosture().rotation * Vector3.forward * obstacleOffset) + dummy.GetPosture().rotation*Vector3.forward*dummy.GetSize();
            }

            // Unlike the position, the rotation is copied whether or not the check passed.
            lastValidPosture.rotation = dummy.GetPosture().rotation;

            return CameraPosture.Lerp(currentPosture, lastValidPosture, PositionLerpSpeed, RotationLerpSpeed);
        }

        public string GetName()
        {
            return CameraBehaviourNames.ControllableOrbitCameraName;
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

        public void SetAdditionalTargetOffset(Vector3 offset)
        {
        }

        public void LookOnDirection(Vector3 newDirection)
        {
        }
    }
}
