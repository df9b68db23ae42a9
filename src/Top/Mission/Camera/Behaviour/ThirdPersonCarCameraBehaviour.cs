/*
 * Computes a vehicle-follow camera posture each frame. For a second after activation the rotation
 * eases toward the target's facing. After that, look input sets pitch and yaw, target movement
 * turns the view toward the direction of travel, and otherwise the rotation is kept. The camera
 * sits TargetBackOffset behind a raised center and is checked through the dummy toward that center
 * or the nearest point of an optional target-local box. It is then smoothed or pushed out of
 * obstacles.
 */
using System;
using UnityEngine;

namespace Brarorix.Top.Mission.Camera.Behaviour
{
    public class ThirdPersonCarCameraBehaviour : MonoBehaviour, ICameraBehaviour, IFOVControlled
    {
        private const float RotationThreshold = 0.0001f;
        private const float MoveThreshold = 0.0001f;
        private const float OnActivateRotatePeriod = 1f;

        /// <summary>
        /// Used by SetConfig when no serialized entry has the requested name; it adds no offset and
        /// no rotation bias.
        /// </summary>
        private readonly CarCameraConfig defaultConfig = new CarCameraConfig()
                                                         {
                                                             ConfigName = "DefaultConfig",
                                                             AdditionalDefaultRotation = Vector3.zero,
                                                             AdditionalOffset = Vector3.zero
                                                         };

        [SerializeField]
        private Vector3 cameraTargetOffset;
        [SerializeField]
        private float maxSpeedForElongation = 5f;

        [Space(5)]
        [Header("Parameters for inputFill")]
        [SerializeField]
        private AnimationCurve xSpeed;
        [SerializeField]
        private AnimationCurve ySpeed;
        [SerializeField]
        private float yLimitMax;
        [SerializeField]
        private float yLimitMin;
        [SerializeField]
        private float speedMult = 1f;

        [SerializeField]
        private CameraFovControllerSettings cameraFovControllerSettings;

        [SerializeField]
        private CarCameraConfig[] configs = new CarCameraConfig[0];

        protected Transform TargetTransform;
        protected ICameraDummy Dummy;
        protected CameraPosture PostureToCheck;
        protected Vector3 TargetPosDiff;
        protected Vector3 CurrTargetPosition;
        protected Vector3 LastTargetPos;
        protected float HalfWidth;
        /// <summary>
        /// Set by the activation blend and by target following, so the next input frame re-seeds
        /// rotX/rotY from the live posture.
        /// </summary>
        protected bool IsNeedChangeRotationValue;
        protected float ObstacleOffset;
        /// <summary>
        /// The camera-to-center distance at the end of the previous update, used to ease distance
        /// changes while input is active.
        /// </summary>
        protected float LastBackOffset;

        private ICameraManager cameraManager;
        private RotationByInputParams inputParameters;
        private float halfHeight;
        private float rotX;
        private float rotY;
        /// <summary>
        /// Starts null; Offset and both rotation paths read it, so SetConfig must run before the
        /// first posture update.
        /// </summary>
        private CarCameraConfig currentConfig;
        /// <summary>
        /// Only the y and z components are read, through GetTargetUpOffset and TargetBackOffset.
        /// </summary>
        private Vector3 Offset => cameraTargetOffset + currentConfig.AdditionalOffset;
        private bool isHaveBounds;

        private Vector3 minBoundsExtents;
        private Vector3 maxBoundsExtents;

        /// <summary>
        /// Drives the one-second blend toward the target's facing.
        /// </summary>
        private float activateTime;

        public virtual string GetName()
        {
            return CameraBehaviourNames.ThirdPersonCarCameraName;
        }

        public virtual void OnActivate(CameraBehaviourReferences references, Transform target = null)
        {
            Dummy = references.CameraDummy;
            cameraManager = references.CameraManager;
            TargetTransform = target;
            LastTargetPos = Vector3.zero;
            InitParameters();
            // Created only when missing, which happens on first activation or after OnDeactivate
            // has cleared it; inputParameters is built once and kept.
            if (PostureToCheck == null)
            {
                PostureToCheck = new CameraPosture(Dummy.GetPosture());
            }

            ChangeParameters(PostureToCheck);
            if (inputParameters == null)
            {
                inputParameters = new RotationByInputParams(xSpeed, ySpeed, speedMult, yLimitMax, yLimitMin);
            }

            activateTime = Time.time;
        }

        public void OnDeactivate()
        {
            Dummy = null;
            PostureToCheck = null;
            LastTargetPos = Vector3.zero;
            // Bounds must be set again after each activation.
            isHaveBounds = false;
        }

        public void SetNewTarget(Transform target)
        {
            TargetTransform = target;
            LastTargetPos = Vector3.zero;
        }

        /// <summary>
        /// The center and full size are in the target's local space and become min/max corners:
        /// center (0,1,0) with size (2,2,4) gives (-1,0,-2) to (1,2,2).
        /// </summary>
        public void SetTargetBounds(Vector3 center, Vector3 bounds)
        {
            isHaveBounds = true;
            minBoundsExtents = center - bounds / 2;
            maxBoundsExtents = center + bounds / 2;
        }

        /// <summary>
        /// The first matching name wins; onActivate is ignored here, and the change takes effect
        /// immediately.
        /// </summary>
        public void SetConfig(string configName, bool onActivate)
        {
            foreach (var c in configs)
            {
                if (c.ConfigName == configName)
                {
                    currentConfig = c;
                    return;
                }
            }

            currentConfig = defaultConfig;
        }

        public float GetSpeedMultipler()
        {
            return inputParameters.SpeedMult;
        }

        public bool IsNeedAimAssist()
        {
            return false;
        }

        public CameraFovControllerSettings GetCameraFovControllerSettings()
        {
            return cameraFovControllerSettings;
        }

        public virtual CameraPosture ProceedCameraPosture(Transform target, CameraPosture currentPosture, Vector2 input,
            bool useRawInput = false)
        {
            CurrTargetPosition = TargetTransform.position;
            TargetPosDiff = CurrTargetPosition - LastTargetPos;
            LastTargetPos = CurrTargetPosition;
            // Kept as is when no branch below applies, that is past the blend, with no input and a
            // still target.
            var rotation = currentPosture.rotation;
            var isInputActive = Mathf.Abs(input.x) > RotationThreshold || Mathf.Abs(input.y) > RotationThreshold;
            var activateDiff = Time.time - activateTime;
            if (activateDiff < OnActivateRotatePeriod)
            {
                var newRotation = Quaternion.LookRotation(TargetTransform.forward + currentConfig.AdditionalDefaultRotation, TargetTransform.up);
                // The Slerp starts from last frame's result, because PostureToCheck.rotation is
                // overwritten below, and the fraction grows with time: at 0.5 s each frame covers
                // half the remaining angle.
                rotation = Quaternion.Slerp(PostureToCheck.rotation, newRotation, activateDiff / OnActivateRotatePeriod);
                IsNeedChangeRotationValue = true;
            }
            else if (isInputActive)
            {
                if (IsNeedChangeRotationValue)
                {
                    ChangeParameters(currentPosture);
                }

                IsNeedChangeRotationValue = false;
                rotation = CalculateCameraRotationByInput(input);
            }
            else if (TargetPosDiff.sqrMagnitude > MoveThreshold)
            {
                IsNeedChangeRotationValue = true;
                rotation = CalculateCameraRotationByTarget(currentPosture.rotation);
            }

            var localCenter = CurrTargetPosition + GetTargetUpOffset();
            var baseOffset = rotation * Vector3.back * TargetBackOffset();
            var position = localCenter + baseOffset;
            PostureToCheck.position = position;
            PostureToCheck.rotation = rotation;
            Dummy.SetPosture(PostureToCheck);

            // With bounds, the check aims at the point of the target-local box nearest the camera
            // instead of the raised center.
            var lookAt = isHaveBounds ? GetFollowPointOnBounds(currentPosture.position, TargetTransform, minBoundsExtents, maxBoundsExtents) : localCenter;

            if (Dummy.PostureIsClear(TargetTransform, lookAt, out ObstacleOffset))
            {
                if(isInputActive)
                {
                    // While steering, distance changes are eased: the gap to last frame's distance
                    // shrinks by a factor of (1 - deltaTime), so a last distance of 2 and a new
                    // one of 4 at deltaTime 0.02 give about 2.04.
                    var posOffsetNormalized = (position - localCenter).normalized;
                    var posOffsetMagnitude = (position - localCenter).magnitude;
                    var diff = LastBackOffset - posOffsetMagnitude;
                    diff = Mathf.Lerp(diff, 0, Time.deltaTime);
                    position += posOffsetNormalized * diff;
                }
                else
                {
                    // On the first update after activation or retargeting, the difference is the
                    // whole target position, so the speed is usually large and the clamped lerp
                    // jumps straight to the computed position.
                    var speed = TargetPosDiff.magnitude / Time.unscaledDeltaTime;
                    // This local is distinct from the serialized speedMult field; moving faster
                    // than maxSpeedForElongation raises the catch-up rate.
                    var speedMult = Mathf.Max(1f, speed / maxSpeedForElongation);
                    var dist = (currentPosture.position - position).magnitude;

                    var moveMult = Mathf.Max(1f, dist);
                    // The fraction is deltaTime × distance × speed factor, each factor at least 1:
                    // at 0.02 s, 3 units apart and speed 10 against a cap of 5, it is 0.12.
                    position = Vector3.Lerp(currentPosture.position, position, Time.deltaTime * moveMult * speedMult);
                }
            }
            else
            {
                // When blocked, the camera is pulled forward by ObstacleOffset. If that leaves it
                // within the back offset, it is pushed along the collision normal by HalfWidth
                // times the remaining fraction, e.g. a back offset of 4 and a distance of 1 give
                // 0.75 × HalfWidth.
                position += rotation * Vector3.forward * ObstacleOffset;
                var dist = (position - localCenter).magnitude;
                if (dist <= TargetBackOffset())
                {
                    position += Dummy.GetLastCollisionNormal() * HalfWidth *
                                (TargetBackOffset() - dist) / TargetBackOffset();
                }
            }

            LastBackOffset = (localCenter - position).magnitude;

            PostureToCheck.position = position;
            PostureToCheck.rotation = rotation;

            return PostureToCheck;
        }

        /// <summary>
        /// Pitch above 180° wraps negative so the degree limits can apply; for example, 350°
        /// becomes -10°.
        /// </summary>
        protected void ChangeParameters(CameraPosture currentPosture = null)
        {
            var rotation = currentPosture == null ? cameraManager.GetGameCameraRotation() : currentPosture.rotation;
            var angles = rotation.eulerAngles * Mathf.Deg2Rad;
            rotX = angles.x;
            rotY = angles.y;
            if (rotX > Mathf.PI)
            {
                rotX -= Mathf.PI * 2;
            }
        }

        /// <summary>
        /// Offset.z is the back distance, and a value approximately zero falls back to 1 unit.
        /// </summary>
        protected float TargetBackOffset()
        {
            if (!Mathf.Approximately(Offset.z, 0))
            {
                return Offset.z;
            }

            return 1;
        }

        protected Vector3 GetTargetUpOffset()
        {
            return Vector3.up * Offset.y;
        }

        /// <summary>
        /// Vertical input drives pitch and horizontal input drives yaw through the curves, always
        /// on absolute input with the sign reapplied; pitch is clamped to the degree limits.
        /// </summary>
        protected Quaternion CalculateCameraRotationByInput(Vector2 input)
        {
            var directionX = Mathf.Sign(input.x);
            var directionY = Mathf.Sign(input.y);
            var xAbsValue = Mathf.Abs(input.x);
            var yAbsValue = Mathf.Abs(input.y);
            rotX += inputParameters.XSpeed.Evaluate(yAbsValue) * directionY * Time.deltaTime * inputParameters.SpeedMult;
            rotY -= inputParameters.YSpeed.Evaluate(xAbsValue) * directionX * Time.deltaTime * inputParameters.SpeedMult;

            rotX = Mathf.Clamp(rotX, inputParameters.YLimitMin * Mathf.Deg2Rad,
                inputParameters.YLimitMax * Mathf.Deg2Rad);

            return Quaternion.Euler(rotX * Mathf.Rad2Deg, rotY * Mathf.Rad2Deg, 0);
        }

        private void InitParameters()
        {
            cameraManager.GetNearClipPlaneSize(out HalfWidth, out halfHeight);
        }

        private Quaternion CalculateCameraRotationByTarget(Quaternion currentRotation)
        {
            // AdditionalDefaultRotation is added to the unit travel direction, so a y of -0.3 on a
            // level direction tilts the view down by about 17°. The Slerp covers deltaTime of the
            // remaining angle, and the AngleAxis step cancels roll.
            var rotation = Quaternion.LookRotation(TargetPosDiff.normalized + currentConfig.AdditionalDefaultRotation, TargetTransform.up);
            var rotationSlerp = Quaternion.Slerp(currentRotation, rotation, Time.deltaTime);
            return Quaternion.AngleAxis(-rotationSlerp.eulerAngles.z, rotationSlerp * Vector3.forward) * rotationSlerp;
        }

        /// <summary>
        /// Maps the camera into the target's local space, clamps it into the box and maps it back,
        /// which gives the box point nearest the camera in that space.
        /// </summary>
        private Vector3 GetFollowPointOnBounds(Vector3 cameraPosition, Transform target, Vector3 minExtents, Vector3 maxExtents)
        {
            var cameraPosInTarget = target.InverseTransformPoint(cameraPosition);
            var clampedCameraPos = ClampPointInBounds(cameraPosInTarget, minExtents, maxExtents);
            return target.TransformPoint(clampedCameraPos);
        }

        private Vector3 ClampPointInBounds(Vector3 point, Vector3 min, Vector3 max)
        {
            point.x = Math.Max(min.x, point.x);
            point.x = Math.Min(max.x, point.x);
            point.y = Math.Max(min.y, point.y);
            point.y = Math.Min(max.y, point.y);
            point.z = Math.Max(min.z, point.z);
            point.z = Math.Min(max.z, point.z);
            return point;
        }

        [Serializable]
        private class CarCameraConfig
        {
            [SelectiveString(new[] { "Vehicle" })]
            public string ConfigName;
            public Vector3 AdditionalOffset;
            public Vector3 AdditionalDefaultRotation;
        }
    }
}
