/*
 * NPC shooting contract: it checks weapon availability and line of sight, fires a shot along a
 * direction, or launches a projectile toward a target position.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Top.Mission.NPC.NPCShoot
{ 
    public interface INPCShootManager : IBean
    {
        bool IsAvailableToShoot(NPCWeaponConfig weaponConfig);
        bool TargetInVision(Vector3 shootPosition, Transform target, Vector3 targetOffset);
        void NPCShoot(int id, NPCWeaponConfig weaponConfig, Transform muzzleTransform, Vector3 shootPosition, Vector3 shootDirection);
        /// <summary>
        /// Takes a target position and a separate target delta position instead of a shoot
        /// direction.
        /// </summary>
        void ShootProjectile(int id, NPCWeaponConfig weaponConfig, Transform muzzleTransform, Vector3 shootPosition,
            Vector3 targetPosition, Vector3 targetDeltaPosition);
    }
}
