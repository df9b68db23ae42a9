/*
 * Produces the on-foot orbiting camera posture for each frame. ProceedCameraPosture takes its
 * rotation from look input, or, while the target moves, keeps the last rotation or turns late
 * toward the target's facing; when nothing changed it returns the caller's posture untouched. It
 * then places the camera Distance behind a head point and corrects blocked positions through the
 * camera dummy. Pitch and yaw persist in rotX/rotY across frames and are re-seeded from the live
 * posture when input resumes. OnActivate must run first, and Update eases the active config's
 * extra distance.
 */
using System;
using UnityEngine;

namespace Brarorix.Top.Mission.Camera.Behaviour
{
    public class ThirdPersonCameraBehaviour : MonoBehaviour, ICameraBehaviour, IFOVControlled
    {
        /// <summary>
        /// Returned by GetConfigByName when no serialized entry matches: auto-rotation is on and
        /// there is no extra distance.
        /// </summary>
        private readonly Config defaultConfig = new Config()
                                                {
                                                    EnableAutoRotation = true, ConfigType = "Default", AdditionalDistance = 0
                                                };

        [Space(5)]
        [Header("Target parameters")]
        [SerializeField]
        private Vector3 headOffset;
        [SerializeField]
        private float rotationSpeed = 10f;
        [SerializeField]
        private float rotateToTargetTimeOut = 3f;
        [SerializeField]
        private float rightOffset;
        [SerializeField]
        private float distance;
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
        private float speedMultiplier = 1f;

        [SerializeField]
        private CameraFovControllerSettings cameraFovControllerSettings;

        [SerializeField]
        private Config[] configs = new Config[0];

        protected Transform TargetTransform;

        private ICameraDummy dummy;
        private RotationByInputParams inputParameters;
        private ICameraManager cameraManager;
        /// <summary>
        /// These posture objects are reused between calls; newPosture is the object returned each
        /// frame.
        /// </summary>
        private CameraPosture postureToCheck;
        private CameraPosture newPosture;
        private float obstacleOffset;
        private float halfWidth;
        private float halfHeight;
        private float rotX;
        private float rotY;
        /// <summary>
        /// Set by automatic motion, so the next input frame re-seeds rotX/rotY from the live
        /// posture.
        /// </summary>
        private bool change;
        /// <summary>
        /// Seconds of target movement since the last look input, compared against
        /// rotateToTargetTimeOut.
        /// </summary>
        private float rotationTimeOutTimer;
        /// <summary>
        /// Zero on activation or retargeting, so the first update usually counts the whole target
        /// position as movement.
        /// </summary>
        private Vector3 prevTargetPosition = Vector3.zero;
        private Vector3 oldTargetPosition;
        private Quaternion oldRotation = Quaternion.identity;
        private Config currentConfig;
        private float currentAdditionalDistance;
        private float smoothChangeDistanceTimer;

        private float Distance => distance + currentAdditionalDistance;

        private const float MoveThreshold = 0.0001f;
        private const float InputThreshold = 0.0001f;
        private const float SmoothChangeDistancePeriod = 0.5f;

        public virtual string GetName()
        {
            return CameraBehaviourNames.ThirdPersonCameraName;
        }

        public virtual void OnActivate(CameraBehaviourReferences references, Transform target = null)
        {
            dummy = references.CameraDummy;
            newPosture = new CameraPosture(dummy.GetPosture());
            postureToCheck = new CameraPosture(dummy.GetPosture());
            // A non-null posture is passed, so cameraManager, which is not assigned yet, is not
            // needed here.
            ChangeParameters(postureToCheck);
            inputParameters = new RotationByInputParams(xSpeed, ySpeed, speedMultiplier, yLimitMax, yLimitMin);
            cameraManager = references.CameraManager;
            TargetTransform = target;
            prevTargetPosition = Vector3.zero;
            oldRotation = newPosture.rotation;
            // Must follow the cameraManager assignment.
            InitParameters();
        }

        public void OnDeactivate()
        {
            // After this, ProceedCameraPosture needs another OnActivate, since it uses the dummy
            // and both postures.
            dummy = null;
            postureToCheck = null;
            newPosture = null;
            prevTargetPosition = Vector3.zero;
        }

        public void SetNewTarget(Transform target)
        {
            TargetTransform = target;
            prevTargetPosition = Vector3.zero;
        }

        public void SetTargetBounds(Vector3 center, Vector3 bounds)
        {
            // not need for this mode
        }

        public void SetConfig(string configName, bool onActivate)
        {
            // Re-selecting the active config does not restart distance easing.
            if (currentConfig.ConfigType == configName)
            {
                return;
            }

            currentConfig = GetConfigByName(configName);
            // With onActivate the extra distance jumps to the new value; otherwise Update eases it
            // over half a second.
            smoothChangeDistanceTimer = 0;
            if (onActivate)
            {
                currentAdditionalDistance = currentConfig.AdditionalDistance;
            }
        }

        public float GetSpeedMultipler()
        {
            return inputParameters.SpeedMult;
        }

        public bool IsNeedAimAssist()
        {
            return true;
        }

        public CameraFovControllerSettings GetCameraFovControllerSettings()
        {
            return cameraFovControllerSettings;
        }

        public virtual CameraPosture ProceedCameraPosture(Transform target, CameraPosture currentPosture, Vector2 input,
            bool useRawInput = false)
        {
            var currentTargetPosition = TargetTransform.position;
            var targetMove = currentTargetPosition - prevTargetPosition;
            prevTargetPosition = currentTargetPosition;
            // Kept squared so it can be compared with Distance squared: with Distance 4, the
            // posture is recomputed once the camera is more than 4 units away.
            var posDif = (currentTargetPosition - currentPosture.position).sqrMagnitude;
            var isInputActive = Mathf.Abs(input.x) > InputThreshold || Mathf.Abs(input.y) > InputThreshold;
            if (change && isInputActive)
            {
                ChangeParameters(currentPosture);
            }

            Quaternion rotation;
            if (isInputActive)
            {
                change = false;
                rotation = CalculateCameraRotationByInput(input, useRawInput);
                rotationTimeOutTimer = 0.0f;
            }
            else if (targetMove.sqrMagnitude > MoveThreshold || posDif > Distance * Distance)
            {
                change = true;
                // Until the target has moved for rotateToTargetTimeOut seconds without input, the
                // last rotation is kept and only the position follows.
                rotation = rotationTimeOutTimer >= rotateToTargetTimeOut
                               ? CalculateCameraRotationByTarget(currentPosture.rotation)
                               : oldRotation;
            }
            else
            {
                // Returning here also skips the rotate-back timer update.
                return currentPosture;
            }

            // Flattened so the head and side offsets ignore pitch; a view pointing straight up or
            // down gives a zero vector and drops those offsets.
            var forward = (rotation * Vector3.forward);
            forward.y = 0;
            forward = forward.normalized;
            var right = Vector3.Cross(forward, Vector3.up);
            var posCenter = currentTargetPosition + GetTargetHeadOffset(forward);
            var baseOffset = rotation * Vector3.back * Distance;
            var rightOffsetVector = right * rightOffset;
            var position = posCenter + baseOffset + rightOffsetVector;
            postureToCheck.position = position;
            postureToCheck.rotation = rotation;
            dummy.SetPosture(postureToCheck);
            if (dummy.PostureIsClear(posCenter, out obstacleOffset))
            {
                newPosture.position = position;
            }
            else
            {
                // When blocked, the camera is pulled forward by obstacleOffset and out along the
                // collision normal by halfWidth × obstacleOffset, e.g. 1.5 forward and 0.3 out
                // with halfWidth 0.2.
                newPosture.position = postureToCheck.position + (rotation * Vector3.forward) * obstacleOffset +
                                      dummy.GetLastCollisionNormal() * halfWidth * obstacleOffset;
            }

            newPosture.rotation = rotation;
            oldRotation = rotation;

            // rotate back timer
            var posMove = (oldTargetPosition - target.position);
            oldTargetPosition = target.position;
            if (posMove.magnitude > 0.0f)
            {
                rotationTimeOutTimer += Time.deltaTime;
            }

            return newPosture;
        }

        private void Update()
        {
            ProcessSmoothChangeDistance();
        }

        /// <summary>
        /// eulerAngles.x lies in 0..360, so pitch above 180° wraps negative: 350° is 6.109 rad, and
        /// minus 2π gives -0.175 rad, which falls within degree limits such as -30.
        /// </summary>
        private void ChangeParameters(CameraPosture currentPosture = null)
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

        private void InitParameters()
        {
            // halfWidth scales the sideways push applied when the camera is blocked.
            cameraManager.GetNearClipPlaneSize(out halfWidth, out halfHeight);
        }

        /// <summary>
        /// The Slerp fraction is deltaTime × rotationSpeed, e.g. 0.016 × 10 = 0.16 of the remaining
        /// angle per frame, and the AngleAxis step cancels roll. Without auto-rotation the rotation
        /// is unchanged.
        /// </summary>
        private Quaternion CalculateCameraRotationByTarget(Quaternion currentRotation)
        {
            if (currentConfig.EnableAutoRotation)
            {
                var rotation = Quaternion.LookRotation(TargetTransform.forward, TargetTransform.up);
                var rotationSlerp = Quaternion.Slerp(currentRotation, rotation, Time.deltaTime * rotationSpeed);
                return Quaternion.AngleAxis(-rotationSlerp.eulerAngles.z, rotationSlerp * Vector3.forward) *
                       rotationSlerp;
            }

            return currentRotation;
        }

        /// <summary>
        /// x runs along the horizontal axis Cross(up, forward), y along world up and z along the
        /// flattened forward.
        /// </summary>
        private Vector3 GetTargetHeadOffset(Vector3 forwardDir)
        {
            return Vector3.Cross(Vector3.up, forwardDir) * headOffset.x +
                   Vector3.up * headOffset.y +
                   forwardDir * headOffset.z;
        }

        /// <summary>
        /// Vertical input drives pitch and horizontal input drives yaw, so xSpeed reads input.y.
        /// The curves take absolute input and the sign is reapplied, raw input skips the curves,
        /// and positive horizontal input lowers yaw.
        /// </summary>
        private Quaternion CalculateCameraRotationByInput(Vector2 input, bool useRawInput)
        {
            var directionX = Mathf.Sign(input.x);
            var directionY = Mathf.Sign(input.y);
            var xAbsValue = Mathf.Abs(input.x);
            var yAbsValue = Mathf.Abs(input.y);
            
            var x = useRawInput ? input.y:inputParameters.XSpeed.Evaluate(yAbsValue) * directionY;
            rotX += x * Time.deltaTime * inputParameters.SpeedMult;
            var y = useRawInput ? input.x: inputParameters.YSpeed.Evaluate(xAbsValue) * directionX;
            rotY -= y * Time.deltaTime * inputParameters.SpeedMult;

            // The limits are in degrees: -30 and 60 clamp rotX to -0.524..1.047 rad.
            rotX = Mathf.Clamp(rotX, inputParameters.YLimitMin * Mathf.Deg2Rad, inputParameters.YLimitMax * Mathf.Deg2Rad);
            var rot_x = rotX * Mathf.Rad2Deg;
            var rot_y = rotY * Mathf.Rad2Deg;
            // The stored radians are reset too, so a NaN does not carry into later frames.
            if (float.IsNaN(rot_x))
            {
                rot_x = 0;
                rotX = 0;
            }

            if (float.IsNaN(rot_y))
            {
                rot_y = 0;
                rotY = 0;
            }

            return Quaternion.Euler(rot_x, rot_y, 0);
        }

        /// <summary>
        /// The first match wins, so later duplicates are never chosen.
        /// </summary>
        private Config GetConfigByName(string configName)
        {
            foreach (var c in configs)
            {
                if (c.ConfigType == configName)
                {
                    return c;
                }
            }

            return defaultConfig;
        }

        /// <summary>
        /// The Lerp fraction timer/0.5 is clamped at 1, so after half a second the value lands
        /// exactly on the target and the equality check ends easing. For example, a value of 0
        /// heading for 2 moves to 1 on a frame where the timer reads 0.25.
        /// </summary>
        private void ProcessSmoothChangeDistance()
        {
            if (currentAdditionalDistance == currentConfig.AdditionalDistance)
            {
                return;
            }

            currentAdditionalDistance = Mathf.Lerp(currentAdditionalDistance, currentConfig.AdditionalDistance,
                smoothChangeDistanceTimer / SmoothChangeDistancePeriod);
            smoothChangeDistanceTimer += Time.deltaTime;
        }

        [Serializable]
        private struct Config
        {
            [SelectiveString(new[] { "ThirdPersonCameraConfig" })]
            public string ConfigType;
            public bool EnableAutoRotation;
            public float AdditionalDistance;
        }
    }
}
