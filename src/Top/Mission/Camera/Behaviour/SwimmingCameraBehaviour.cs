/*
 * Keeps the swimming camera on its target's side of the water: the base third-person posture is
 * computed first, and only its height is then limited. An underwater target keeps the camera at
 * least 0.5 below the surface, and any other interaction keeps it at least 0.5 above.
 */
using Brarorix.Top.Mission.WaterManager;
using UnityEngine;

namespace Brarorix.Top.Mission.Camera.Behaviour
{
    public class SwimmingCameraBehaviour : ThirdPersonCameraBehaviour
    {
        private const float WaterOffset = 0.5f;
        private IWaterManager waterManager;
        
        public override string GetName()
        {
            return CameraBehaviourNames.SwimmingCameraName;
        }

        public override void OnActivate(CameraBehaviourReferences references, Transform target = null)
        {
            base.OnActivate(references, target);
            waterManager = references.WaterManager;
        }

        public override CameraPosture ProceedCameraPosture(Transform target, CameraPosture currentPosture, Vector2 input,
            bool useRawInput = false)
        {
            // The raw-input flag is passed on, so the base decides whether to use the input curves.
            var posture = base.ProceedCameraPosture(target, currentPosture, input, useRawInput);
            // Sampled at the target's position, not the camera's; the surface height from the out
            // parameter sets both limits.
            var interation = waterManager.GetWaterInteractionType(TargetTransform.position, out var waterSurfaceY);
            if (interation == WaterInteractionType.Underwater)
            {
                // With the surface at y 10 the ceiling is 9.5: a camera at 9.8 is lowered to 9.5,
                // and one at 8 stays where it is.
                var waterLevel = waterSurfaceY - WaterOffset;
                if (posture.position.y > waterLevel)
                {
                    posture.position.y = waterLevel;
                }
            }
            else
            {
                var waterLevel = waterSurfaceY + WaterOffset;
                if (posture.position.y < waterLevel)
                {
                    posture.position.y = waterLevel;
                }
            }

            return posture;
        }
    }
}
