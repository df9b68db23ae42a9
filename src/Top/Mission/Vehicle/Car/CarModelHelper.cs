/*
 * Sits on a pooled car model and exposes its parts to presenters: bodies, lights, doors,
 * colliders, hit and collision routers, and the vehicle controller. It also offers two helpers, a
 * reference search over the ragdoll-drop colliders and a recolouring of the painted renderers from
 * a palette.
 */
using Brarorix.Shaders;
using Brarorix.Top.Common.VehicleColors;
using Brarorix.Top.Mission.UniversalDialing.CollisionEnter;
using Brarorix.Top.Mission.PlayerShoot;
using Brarorix.Top.Mission.VehicleControl;
using UnityEngine;

namespace Brarorix.Top.Mission.Vehicle.Car
{
    public class CarModelHelper : MonoBehaviour
    {
        public Transform WayPointDetector;

        public VehiclePart SimpleBody;

        public VehiclePart ComplexBody;

        public VehiclePart BackLights;

        public Collider[] AllColliders = new Collider[0];

        public Collider[] DropRagdollColliders = new Collider[0];

        public Renderer[] ColorizedParts = new Renderer[0];

        public VehicleDoor[] Doors;

        public Hittable[] Hittables;

        public CollisionEnterRouter[] CollisionEnterRouters;

        public VehicleParent Vehicle;

        public Transform DamageParticlePoint;

        private MaterialPropertyBlock materialPropertyBlock;

        /// <summary>
        /// Linear search using Unity's object equality; it returns false for an empty array or for
        /// a collider that is not listed.
        /// </summary>
        public bool IsDropRagdollCollider(Collider collider)
        {
            for (int i = DropRagdollColliders.Length, j = 0; j < i; j++)
            {
                if (DropRagdollColliders[j] == collider)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Recolours every renderer in ColorizedParts through one lazily created
        /// MaterialPropertyBlock that is reused across calls. Each renderer's current block is read
        /// first so its other per-renderer overrides survive, then the red and green channel
        /// colours are set and written back, which changes the look without creating material
        /// instances.
        /// </summary>
        public void ApplyColorToModel(VehiclePalette palette)
        {
            if (ColorizedParts != null)
            {
                int totalPartCount = ColorizedParts.Length;
                if (materialPropertyBlock == null)
                {
                    materialPropertyBlock = new MaterialPropertyBlock();
                }

                for (int i = 0; i < totalPartCount; i++)
                {
                    Renderer renderer = ColorizedParts[i];
                    renderer.GetPropertyBlock(materialPropertyBlock);
                    materialPropertyBlock.SetColor(BrarorixShaderHelper.GetRedPropertyID(), palette.ColorRedChannel);
                    materialPropertyBlock.SetColor(BrarorixShaderHelper.GetGreenPropertyID(), palette.ColorGreenChannel);
                    renderer.SetPropertyBlock(materialPropertyBlock);
                }
            }
        }
    }
}
