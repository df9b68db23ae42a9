/*
 * Central camera contract. It sets and reads the follow target, switches behaviour modes by string
 * name with an optional config name, and converts points between world, viewport and screen space.
 * Mode and config are chosen by plain strings, which matches ICameraBehaviour.GetName and
 * SetConfig. Several setters take an interpolation flag that defaults to false. Ray queries return
 * CameraRayResult values, and the sensitivity and the speed multiplier are exposed as floats.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.Camera.Behaviour;
using System.Collections.Generic;
using UnityEngine;

namespace Brarorix.Top.Mission.Camera
{
    public interface ICameraManager : IBean
    {
        /// <summary>
        /// Unlike the other setters, it returns a Transform.
        /// </summary>
        Transform SetFollowTarget(Transform targetTransform, bool IsInterpolateCameraPosition = false);
        void SetFollowTargetBounds(Vector3 center, Vector3 bounds);
        void SetMode(string modeName, bool IsInterpolateCameraPosition = false);
        void SetMode(string modeName, string configName, bool IsInterpolateCameraPosition = false);
        void SetConfig(string configName = "");
        void ResetMode();
        void SetCameraState(bool state);
        Transform GetFollowTarget();
        ICameraBehaviour GetCurrentMode();
        void SetCrosshairPosition(Vector2 normalizedPosition);
        Ray GetShootRay();
        Vector3 GetGameCameraPosition();
        Vector3 GetGameCameraForward();
        Quaternion GetGameCameraRotation();
        /// <summary>
        /// Returns both half-extents through out parameters.
        /// </summary>
        void GetNearClipPlaneSize(out float halfWidth, out float halfHeight);
        void StartCameraEffect(CameraEffect effectType);
        void StopCameraEffect();
        void SetTransparencyAffectedMaterials(List<Material> materials);
        Vector3 WorldToViewportPoint(Vector3 worldPosition);
        Vector3 ViewportToScreenPoint(Vector3 viewportPoint);
        Vector3 WorldToScreenPoint(Vector3 worldPosition);
        void SetClearFlags(CameraClearFlags clearFlags);
        void SetBackgroundColor(Color color);
        void SetCameraSensitivity(float value);
        float GetCameraSensitivity();
        /// <summary>
        /// Focus and screen-point casts return the same result struct, so callers can handle both
        /// the same way.
        /// </summary>
        CameraRayResult GetCameraFocus();
        CameraRayResult CastCameraRayByScreenPoint(Vector3 screenPoint);
        /// <summary>
        /// Has the same signature as ICameraBehaviour.GetSpeedMultipler.
        /// </summary>
        float GetSpeedMultipler();
    }
}
