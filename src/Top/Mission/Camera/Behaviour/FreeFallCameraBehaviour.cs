/*
 * Drives a free-fall third-person camera. Stick input rotates the camera through speed curves with
 * clamped pitch. When input stops but the target moves or drifts beyond Distance, the camera holds
 * its last rotation until a timeout, then slerps toward the target's heading. The camera sits
 * Distance behind a head point offset from the target, and the dummy's obstacle check pulls it in.
 * Named configs switch auto-rotation and offsets, and Update blends the extra distance toward the
 * config's value.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.Camera.Behaviour
{
    public class FreeFallCameraBehaviour : MonoBehaviour, ICameraBehaviour, IFOVControlled
    {
        /// <summary>
        /// Compared against squared movement per call, while InputThreshold is compared per axis
        /// against absolute input.
        /// </summary>
        private const float MoveThreshold = 0.0001f;
        private const float InputThreshold = 0.0001f;
        /// <summary>
        /// Seconds used as the divisor of the lerp factor in ProcessSmoothChangeDistance.
        /// </summary>
        private const float SmoothChangeDistancePeriod = 0.5f;

        /// <summary>
        /// Used when SetConfig names a config that is not in configs.
        /// </summary>
        [SerializeField] private Config defaultConfig = new Config
        {
            EnableAutoRotation = true,
            ConfigType = "Default",
            AdditionalDistance = 0f,
            CameraOffset = new Vector3(0f, 0.5f, 0f),
            TargetOffset = new Vector3(0f, 1.5f, 0f)
        };

        [SerializeField] private float rotationSpeed = 10f;
        /// <summary>
        /// Seconds of target movement without input before auto-rotation toward the target's
        /// heading begins.
        /// </summary>
        [SerializeField] private float rotateToTargetTimeOut = 3f;
        [SerializeField] private float distance;
        [SerializeField] private float speedMultiplier = 1f;
        [SerializeField] private Config[] configs = new Config[0];

        [SerializeField, Space(5)] [Header("Parameters for inputFill")]
        private AnimationCurve xSpeed;

        [SerializeField] private AnimationCurve ySpeed;
        [SerializeField] private float yLimitMax;
        [SerializeField] private float yLimitMin;
        [SerializeField] private CameraFovControllerSettings cameraFovControllerSettings;

        /// <summary>
        /// Set from OnActivate's target argument and from SetNewTarget. ProceedCameraPosture reads
        /// its position, while the timeout logic uses the target argument instead.
        /// </summary>
        private Transform TargetTransform;
        private ICameraDummy dummy;
        private RotationByInputParams inputParameters;
        private ICameraManager cameraManager;

        /// <summary>
        /// Zero means there is no previous sample, so the first call after activation or
        /// retargeting treats the whole target position as movement.
        /// </summary>
        private Vector3 prevTargetPosition = Vector3.zero;

        private CameraPosture postureToCheck;
        private CameraPosture newPosture;
        private float obstacleOffset;

        private float halfWidth;
        private float halfHeight;

        /// <summary>
        /// Accumulated pitch and yaw in radians. Pitch is kept signed so that downward angles
        /// compare as negatives against the clamp limits.
        /// </summary>
        private float rotX;
        private float rotY;
        /// <summary>
        /// Set on calls made without input, so the next input reloads rotX and rotY from the
        /// current posture and manual control resumes from wherever auto-rotation left the camera.
        /// </summary>
        private bool change;
        private float rotationTimeOutTimer;
        private Quaternion oldRotation = Quaternion.identity;
        private Vector3 oldTargetPosition;

        /// <summary>
        /// Remains a default struct (null ConfigType, auto-rotation off, zero offsets) until
        /// SetConfig is called.
        /// </summary>
        private Config currentConfig;
        private float currentAdditionalDistance;
        private float smoothChangeDistanceTimer;
        
        /// <summary>
        /// Base distance plus the portion of the config's extra distance blended in so far.
        /// </summary>
        private float Distance => distance + currentAdditionalDistance;

        public string GetName()
        {
            return CameraBehaviourNames.FreeFallCameraName;
        }

        public void OnActivate(CameraBehaviourReferences references, Transform target = null)
        {
            dummy = references.CameraDummy;
            newPosture = new CameraPosture(dummy.GetPosture());
            postureToCheck = new CameraPosture(dummy.GetPosture());
            ChangeParameters(postureToCheck);
            inputParameters = new RotationByInputParams(xSpeed, ySpeed, speedMultiplier, yLimitMax, yLimitMin);
            cameraManager = references.CameraManager;
            TargetTransform = target;
            prevTargetPosition = Vector3.zero;
            oldRotation = newPosture.rotation;
            InitParameters();
        }

        public void OnDeactivate()
        {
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
        }

        public void SetConfig(string configName, bool onActivate)
        {
            // Choosing the config already active returns early, so the blend timer is not
            // restarted.
            if (currentConfig.ConfigType == configName)
            {
                return;
            }

            currentConfig = GetConfigByName(configName);
            smoothChangeDistanceTimer = 0f;
            // With onActivate the new extra distance applies at once; otherwise Update blends
            // toward it over SmoothChangeDistancePeriod.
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

        public CameraPosture ProceedCameraPosture(Transform target, CameraPosture currentPosture, Vector2 input,
            bool useRawInput = false)
        {
            Vector3 newTargetPosition = TargetTransform.position;
            Vector3 targetDir = newTargetPosition - prevTargetPosition;
            prevTargetPosition = newTargetPosition;
            // Squared, so it is compared with Distance squared below and no square root is needed.
            float targetDistance = (newTargetPosition - currentPosture.position).sqrMagnitude;
            bool haveInput = Mathf.Abs(input.x) > InputThreshold || Mathf.Abs(input.y) > InputThreshold;
            
            if (change && haveInput)
            {
                ChangeParameters(currentPosture);
            }

            Quaternion newCamRotation;
            if (haveInput)
            {
                change = false;
                newCamRotation = CalculateCameraRotationByInput(input, useRawInput);
                rotationTimeOutTimer = 0f;
            }
            else if (targetDir.sqrMagnitude > MoveThreshold || targetDistance > Distance * Distance)
            {
                change = true;
                newCamRotation = rotationTimeOutTimer >= rotateToTargetTimeOut
                    ? CalculateCameraRotationByTarget(currentPosture.rotation)
                    : oldRotation;
            }
            else
            {
                // With no input and nothing moved, the current posture is returned unchanged and
                // the obstacle check is skipped.
                return currentPosture;
            }

            // Horizontal forward used for the head offset. When the view points straight up or
            // down it flattens to zero, normalized stays zero, and only TargetOffset.y applies.
            Vector3 forward = newCamRotation * Vector3.forward;
            forward.y = 0;
            forward = forward.normalized;
            Vector3 currentOffset = newTargetPosition + GetTargetHeadOffset(forward);
            // Example: Distance 5 with a view pitched 30 degrees down places the camera about 2.5
            // up and 4.33 back horizontally from the head point.
            Vector3 rotatedOffset = newCamRotation * Vector3.back * Distance;
            Vector3 newCameraCurrentPos = currentOffset + rotatedOffset;
            postureToCheck.position = newCameraCurrentPos;
            postureToCheck.rotation = newCamRotation;

            dummy.SetPosture(postureToCheck);

            if (dummy.PostureIsClear(currentOffset, out obstacleOffset))
            {
                newPosture.position = newCameraCurrentPos;
            }
            else
            {
                // When obstructed, the camera moves forward along the view by obstacleOffset and
                // sideways along the last collision normal by halfWidth × obstacleOffset. Example:
                // an offset of 2 and a halfWidth of 0.1 shift it 0.2 along the normal.
                newPosture.position = postureToCheck.position + newCamRotation * Vector3.forward * obstacleOffset +
                                      dummy.GetLastCollisionNormal() * halfWidth * obstacleOffset;
            }

            newPosture.rotation = newCamRotation;
            oldRotation = newCamRotation;
            // The timer advances only on calls where the target argument has moved since the last
            // call; input resets it to zero above.
            Vector3 camTargetMoveDelta = oldTargetPosition - target.position;
            oldTargetPosition = target.position;
            if (camTargetMoveDelta.magnitude > 0)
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
        /// Loads rotX and rotY from a posture, or from the game camera when none is given.
        /// OnActivate passes a posture, which matters because cameraManager is assigned only after
        /// that call. eulerAngles returns 0 to 360 degrees, so a pitch of 350 degrees becomes -10
        /// degrees in radians.
        /// </summary>
        private void ChangeParameters(CameraPosture currentPosture = null)
        {
            Quaternion curRot = currentPosture == null ? cameraManager.GetGameCameraRotation() : currentPosture.rotation;
            Vector3 eu = curRot.eulerAngles * Mathf.Deg2Rad;
            rotX = eu.x;
            rotY = eu.y;
            if (rotX > Mathf.PI) 
                rotX -= 2 * Mathf.PI;
        }

        private void InitParameters()
        {
            // The half-width filled here scales the sideways push along the collision normal in
            // ProceedCameraPosture.
            cameraManager.GetNearClipPlaneSize(out halfWidth, out halfHeight);
        }


        /// <summary>
        /// With auto-rotation on, slerps toward a look along the target's forward plus
        /// CameraOffset, by deltaTime × rotationSpeed per call (about 0.16 at 60 fps with speed
        /// 10). The result is then turned about its own forward by minus its z Euler angle, which
        /// cancels roll.
        /// </summary>
        private Quaternion CalculateCameraRotationByTarget(Quaternion currentRotation)
        {
            if (currentConfig.EnableAutoRotation)
            {
                Quaternion targetRotQuaternion =
                    Quaternion.LookRotation(TargetTransform.forward + currentConfig.CameraOffset, TargetTransform.up);
                Quaternion newQuaternion = Quaternion.Slerp(
                    currentRotation,
                    targetRotQuaternion,
                    Time.deltaTime * rotationSpeed
                );
                return Quaternion.AngleAxis(-newQuaternion.eulerAngles.z, newQuaternion * Vector3.forward) *
                       newQuaternion;
            }

            return currentRotation;
        }

        private Vector3 GetTargetHeadOffset(Vector3 forwardDir)
        {
            // For a horizontal forward, Cross(up, forward) is the right vector; for example,
            // forward (0,0,1) gives (1,0,0). TargetOffset.x therefore moves sideways, y moves up
            // and z moves along the view.
            Vector3 headDirection = Vector3.Cross(Vector3.up, forwardDir);
            return headDirection * currentConfig.TargetOffset.x + Vector3.up * currentConfig.TargetOffset.y +
                   forwardDir * currentConfig.TargetOffset.z;
        }

        /// <summary>
        /// Stick y turns pitch through the XSpeed curve, and stick x turns yaw through the YSpeed
        /// curve. Each curve takes the axis magnitude and the sign is restored afterwards;
        /// useRawInput passes the raw value through instead. Example: a curve value of 2 with
        /// SpeedMult 1 and deltaTime 0.02 gives 0.04 rad, about 2.3 degrees.
        /// </summary>
        private Quaternion CalculateCameraRotationByInput(Vector2 input, bool useRawInput)
        {
            float signX = Mathf.Sign(input.x);
            float signY = Mathf.Sign(input.y);
            float absX = Mathf.Abs(input.x);
            float absY = Mathf.Abs(input.y);

            float newRotX = useRawInput ? input.y : inputParameters.XSpeed.Evaluate(absY) * signY;
            rotX += newRotX * Time.deltaTime * inputParameters.SpeedMult;

            float newRotY = useRawInput ? input.x : inputParameters.YSpeed.Evaluate(absX) * signX;
            rotY -= newRotY * Time.deltaTime * inputParameters.SpeedMult;

            // Pitch limits are stored in degrees and converted here; yaw is not clamped.
            rotX = Mathf.Clamp(rotX, inputParameters.YLimitMin * Mathf.Deg2Rad,
                inputParameters.YLimitMax * Mathf.Deg2Rad);

            float eulerX = rotX * Mathf.Rad2Deg;
            float eulerY = rotY * Mathf.Rad2Deg;

            // Adding NaN leaves rotX or rotY NaN on every later call, so a NaN angle is reset to
            // zero.
            if (float.IsNaN(eulerX))
            {
                eulerX = 0;
                rotX = 0;
            }

            if (float.IsNaN(eulerY))
            {
                eulerY = 0;
                rotY = 0;
            }

            return Quaternion.Euler(eulerX, eulerY, 0);
        }

        private Config GetConfigByName(string configName)
        {
            // The first config whose ConfigType matches is returned, so later duplicates are never
            // reached.
            foreach (var config in configs)
            {
                if (config.ConfigType == configName)
                {
                    return config;
                }
            }

            return defaultConfig;
        }

        private void ProcessSmoothChangeDistance()
        {
            // The loop stops on exact equality. This is reached once the lerp factor hits 1,
            // because Mathf.Lerp clamps the factor and then returns the target value.
            if (currentAdditionalDistance == currentConfig.AdditionalDistance)
            {
                return;
            }
            // The factor grows from 0 to 1 over 0.5 s and is applied to the already-moved value.
            // Example: moving from 0 toward 2 at factor 0.5 gives 1.
            currentAdditionalDistance = Mathf.Lerp(currentAdditionalDistance, currentConfig.AdditionalDistance,
                smoothChangeDistanceTimer/SmoothChangeDistancePeriod);
            smoothChangeDistanceTimer += Time.deltaTime;
        }

        /// <summary>
        /// Serialized per-config settings; ConfigType is the key that SetConfig and GetConfigByName
        /// match on.
        /// </summary>
        [System.Serializable]
        private struct Config
        {
            [SelectiveString(new string[] { "FreeFallCameraConfig" })]
            public string ConfigType;

            public bool EnableAutoRotation;
            public float AdditionalDistance;
            public Vector3 TargetOffset;
            public Vector3 CameraOffset;
        }

        /// <summary>
        /// Its constant equals defaultConfig's ConfigType.
        /// </summary>
        public static class FreeFallConfigType
        {
            public const string Default = "Default";
        }
    }
}
