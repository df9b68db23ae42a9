/*
 * Collision data passed to receivers: the projectile, the hit object's id, the hit point and the
 * shot direction.
 */
using UnityEngine;
using Brarorix.Top.Common.Weapon;

namespace Brarorix.Top.Common.Weapon
{
    public struct ProjectileCollisionEnterResult
    {
        public Projectile projectile;
        public int ShootedHittableID;
        public Vector3 HitPosition;
        public Vector3 ShootDirection;
    }
}
