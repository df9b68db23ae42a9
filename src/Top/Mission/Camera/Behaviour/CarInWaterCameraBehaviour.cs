/*
 * Runs the third-person car camera first, then clamps the result's height against the water
 * surface sampled at the target's position. While the target is underwater the camera is kept
 * below the surface; otherwise it is kept above it. WaterManager comes from the references given
 * to OnActivate, so OnActivate must run first.
 */
using Brarorix.Top.Mission.WaterManager;
using UnityEngine;

namespace Brarorix.Top.Mission.Camera.Behaviour
{
    public class CarInWaterCameraBehaviour : ThirdPersonCarCameraBehaviour
    {
        /// <summary>
        /// Margin in world units kept between the camera and the water surface, applied on
        /// whichever side the target is on.
        /// </summary>
        private const float WaterOffset = 0.5f;

        private IWaterManager waterManager;

        public override string GetName()
        {
            return CameraBehaviourNames.CarInWaterCameraName;
        }
        public override void OnActivate(CameraBehaviourReferences references, Transform target = null)
        {
            base.OnActivate(references, target);
            waterManager = references.WaterManager;
        }

        public override CameraPosture ProceedCameraPosture(Transform target, CameraPosture currentPosture, Vector2 input, bool useRawInput = false)
        {
            // The raw-input flag is passed on, so the base decides whether to use the input curves.
            CameraPosture result = base.ProceedCameraPosture(target, currentPosture, input, useRawInput);
            float waterSurfaceLevel;
            WaterInteractionType waterInteractionType =
                waterManager.GetWaterInteractionType(TargetTransform.position, out waterSurfaceLevel);

            // Example: with the surface at y = 10 and the target underwater, the ceiling is 9.5,
            // so a base result at y = 11 becomes 9.5. When the target is not underwater the floor
            // is 10.5, so y = 10 becomes 10.5.
            if (waterInteractionType == WaterInteractionType.Underwater)
            {
                float waterSurface = waterSurfaceLevel - WaterOffset;
                if (result.position.y > waterSurface)
                {
                    result.position.y = waterSurface;
                }
            }
            else
            {
                float waterSurface = waterSurfaceLevel + WaterOffset;
                if (result.position.y < waterSurface)
                {
                    result.position.y = waterSurface;
                }
            }

            return result;
        }
    }
}
