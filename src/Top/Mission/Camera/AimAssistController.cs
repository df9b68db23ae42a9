using Brarorix.Top.Mission.NPC;
using Brarorix.Top.Mission.Pedestrian;
using UnityEngine;

namespace Brarorix.Top.Mission.Camera
{
    /// <summary>
    /// After a tap on an NPC or a pedestrian, turns the camera toward it while the player gives
    /// no camera input of his own.
    /// </summary>
    public class AimAssistController
    {
        private const float InputThreshold = 0.0001f;
        private const float TurnSpeed = 5f;
        private const float StopAngle = 1f;
        private const float MaxAssistTime = 1f;

        private readonly ICameraManager cameraManager;
        private readonly INPCManager npcManager;
        private readonly IPedestrianManager pedestrianManager;
        private readonly UnityEngine.Camera camera;

        private Transform target;
        private float assistTimer;

        public AimAssistController(ICameraManager cameraManager, INPCManager npcManager,
            IPedestrianManager pedestrianManager, UnityEngine.Camera camera)
        {
            this.cameraManager = cameraManager;
            this.npcManager = npcManager;
            this.pedestrianManager = pedestrianManager;
            this.camera = camera;
        }

        /// <summary>
        /// Takes the NPC or pedestrian under the screen point as the target.
        /// </summary>
        public void ClickedOnScreen(Vector3 screenPoint)
        {
            target = null;
            var result = cameraManager.CastCameraRayByScreenPoint(screenPoint);
            if (!result.GotObject || result.HittedId < 0)
            {
                return;
            }

            if (npcManager != null && npcManager.IsContainsID(result.HittedId))
            {
                target = npcManager.GetTargetTransform(result.HittedId);
            }
            else if (pedestrianManager != null && pedestrianManager.IsContainsID(result.HittedId))
            {
                target = pedestrianManager.GetTargetTransform(result.HittedId);
            }

            assistTimer = 0f;
        }

        /// <summary>
        /// Drops the target when it is gone, behind the camera or the assist has run out.
        /// </summary>
        public void ProcessFixedupdate()
        {
            if (target == null)
            {
                return;
            }

            assistTimer += Time.fixedDeltaTime;
            var viewportPoint = cameraManager.WorldToViewportPoint(target.position);
            if (assistTimer > MaxAssistTime || viewportPoint.z <= 0f || !target.gameObject.activeInHierarchy)
            {
                target = null;
            }
        }

        /// <summary>
        /// Player input wins and ends the assist; without it the input turns the camera toward
        /// the target, and autoCorrected tells the behaviour to use it raw.
        /// </summary>
        public Vector2 GetCorrectedInput(Vector2 input, out bool autoCorrected)
        {
            autoCorrected = false;
            if (target == null)
            {
                return input;
            }

            if (Mathf.Abs(input.x) > InputThreshold || Mathf.Abs(input.y) > InputThreshold)
            {
                target = null;
                return input;
            }

            var cameraTransform = camera != null ? camera.transform : null;
            var forward = cameraTransform != null ? cameraTransform.forward : cameraManager.GetGameCameraForward();
            var origin = cameraTransform != null ? cameraTransform.position : cameraManager.GetGameCameraPosition();
            var toTarget = target.position - origin;
            var lookRotation = Quaternion.LookRotation(forward, Vector3.up).eulerAngles;
            var targetRotation = Quaternion.LookRotation(toTarget, Vector3.up).eulerAngles;
            var yawDelta = Mathf.DeltaAngle(lookRotation.y, targetRotation.y);
            var pitchDelta = Mathf.DeltaAngle(lookRotation.x, targetRotation.x);
            if (Mathf.Abs(yawDelta) < StopAngle && Mathf.Abs(pitchDelta) < StopAngle)
            {
                target = null;
                return input;
            }

            // Behaviours add input.y to the pitch and subtract input.x from the yaw, in radians
            // per second scaled by their speed multiplier.
            var speedMultiplier = Mathf.Max(cameraManager.GetSpeedMultipler(), InputThreshold);
            autoCorrected = true;
            return new Vector2(-yawDelta * Mathf.Deg2Rad * TurnSpeed / speedMultiplier,
                pitchDelta * Mathf.Deg2Rad * TurnSpeed / speedMultiplier);
        }
    }
}
