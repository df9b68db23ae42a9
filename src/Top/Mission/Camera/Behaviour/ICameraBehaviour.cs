/*
 * Declares string constants for config names and a camera behaviour contract. On each call, a
 * behaviour maps the target, the current CameraPosture and the 2D input to a new posture. It is
 * switched in through OnActivate and out through OnDeactivate.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.Camera.Behaviour
{
    public static class ThirPersonConfigType
    {
        public const string Default = "Default";
        public const string Aim = "Aim";
        public const string Ragdoll = "Ragdoll";
    }

    public interface ICameraBehaviour
    {
        /// <summary>
        /// useRawInput defaults to false.
        /// </summary>
        CameraPosture ProceedCameraPosture(Transform target, CameraPosture currentPosture, Vector2 input, bool useRawInput = false);
        string GetName();
        /// <summary>
        /// The target defaults to null, so a behaviour can be activated without a follow target.
        /// </summary>
        void OnActivate(CameraBehaviourReferences references, Transform target = null);
        void OnDeactivate();
        void SetNewTarget(Transform target);
        void SetTargetBounds(Vector3 center, Vector3 bounds);
        void SetConfig(string configName, bool onActivate);
        float GetSpeedMultipler();
        bool IsNeedAimAssist();
    }
}
