/*
 * Projectile computed weapon: stores the projectile prefab, then fills the ranged and common
 * fields through RangedResultingWeapon; the cast needs a ProjectileWeaponInfo.
 */
using Brarorix.Top.Common.Weapon;

namespace Brarorix.Top.Mission.Inventory
{
    public class ProjectileResultingWeapon : RangedResultingWeapon
    {
        private Projectile projectilePrefab;
        public Projectile ProjectilePrefab => projectilePrefab;

        public override void FillWeaponFields(WeaponInfo weaponInfo)
        {
            var projectileWeaponInfo = (ProjectileWeaponInfo) weaponInfo;
            projectilePrefab = projectileWeaponInfo.ProjectilePrefab;
            base.FillWeaponFields(projectileWeaponInfo);
        }
    }
}
