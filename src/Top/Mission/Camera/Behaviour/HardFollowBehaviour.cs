/*
 * Copies the target's position and rotation into a new posture on every call, with no offset,
 * input, easing or obstacle check. The activation hooks do nothing, and ProceedCameraPosture reads
 * the target argument, not the stored target.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.Camera.Behaviour
{
    public class HardFollowBehaviour : MonoBehaviour, ICameraBehaviour
    {
        private Transform targetTransform;

        public CameraPosture ProceedCameraPosture(Transform target, CameraPosture currentPosture, Vector2 input,
            bool useRawInput = false)
        {
            // Allocates a fresh posture per call instead of reusing a buffer.
            return new CameraPosture(target.position, target.rotation);
        }

        public string GetName()
        {
            return CameraBehaviourNames.HardFollowName;
        }

        public void OnActivate(CameraBehaviourReferences references, Transform target = null)
        {
        }

        public void OnDeactivate()
        {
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
        }
    }
}
