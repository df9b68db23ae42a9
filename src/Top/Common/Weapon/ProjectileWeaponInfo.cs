/*
 * Player ranged weapon config that adds the Projectile prefab to fire, exposed read-only.
 */
using UnityEngine;

namespace Brarorix.Top.Common.Weapon
{
    [CreateAssetMenu(fileName = "NewProjectileWeaponInfo", menuName = "Configs/WeaponInfo/ProjectileWeaponInfo", order = 0)]
    public class ProjectileWeaponInfo : RangeWeaponInfo
    {
        [SerializeField] private Projectile projectilePrefab;
        public Projectile ProjectilePrefab => projectilePrefab;
    }
}
