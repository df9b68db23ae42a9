/*
 * Holds references to the parts of one tank model instance, which the presenter reads to wire
 * doors, colliders, the vehicle, the main gun and the tracks. ApplyColorToModel tints the listed
 * renderers through property blocks, which sets per-renderer colours without creating new
 * materials.
 */
using Brarorix.Shaders;
using Brarorix.Top.Common.VehicleColors;
using Brarorix.Top.Mission.PlayerShoot;
using Brarorix.Top.Mission.UniversalDialing.CollisionEnter;
using Brarorix.Top.Mission.VehicleControl;
using UnityEngine;

namespace Brarorix.Top.Mission.Vehicle.Tank
{
    public class TankModelHelper : MonoBehaviour
    {
        public VehicleDoor[] Doors;
        public Hittable[] Hittables;
        public Collider[] AllColliders;
        public CollisionEnterRouter[] CollisionEnterRouters;
        public VehicleParent Vehicle;
        public VehicleTurret MainGun;
        public TracksVisualisator TracksVisualisator;

        [SerializeField] private Renderer[] ColorizedParts = new Renderer[0];

        /// <summary>
        /// Created on first use and reused for every renderer and every later call.
        /// </summary>
        private MaterialPropertyBlock materialPropertyBlock;

        public void ApplyColorToModel(VehiclePalette palette)
        {
            if (ColorizedParts != null)
            {
                int length = ColorizedParts.Length;
                
                if (materialPropertyBlock == null)
                {
                    materialPropertyBlock = new MaterialPropertyBlock();
                }
                
                for (int i = 0; i < length; i++)
                {
                    var renderer = ColorizedParts[i];
                    // Reading the renderer's current block first keeps any other overrides already
                    // set on it; only the two colour properties are replaced before writing it
                    // back.
                    renderer.GetPropertyBlock(materialPropertyBlock);
                    materialPropertyBlock.SetColor(BrarorixShaderHelper.GetRedPropertyID(), palette.ColorRedChannel);
                    materialPropertyBlock.SetColor(BrarorixShaderHelper.GetGreenPropertyID(), palette.ColorGreenChannel);
                    renderer.SetPropertyBlock(materialPropertyBlock);
                }
            }
        }
    }
}
