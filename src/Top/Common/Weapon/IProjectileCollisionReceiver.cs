/*
 * Receives projectile collision results passed as a ProjectileCollisionEnterResult.
 */
using Brarorix.Top.Common.Weapon;

namespace Brarorix.Top.Common.Weapon
{
    public interface IProjectileCollisionReceiver
    {
        void OnProjectileCollisionEnter (ProjectileCollisionEnterResult projectileCollisionEnterResult);
    }
}
