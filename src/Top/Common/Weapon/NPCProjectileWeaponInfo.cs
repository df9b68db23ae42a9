/*
 * NPC ranged weapon config that adds the Projectile prefab to fire, exposed read-only.
 */
using UnityEngine;

namespace Brarorix.Top.Common.Weapon
{
    [CreateAssetMenu(fileName = "NewNPCProjectileWeaponInfo", menuName = "Configs/NPCWeapon/ProjectileNPCWeaponInfo", order = 0)]
    public class NPCProjectileWeaponInfo : RangeNPCWeaponInfo
    {
        [SerializeField] private Projectile projectilePrefab;
        public Projectile ProjectilePrefab => projectilePrefab;
    }
}
