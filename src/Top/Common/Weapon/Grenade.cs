/*
 * A projectile that, on launch, also receives a single impulse forward and upward, giving it a
 * thrown arc.
 */
using Brarorix.Top.Mission.Explosion;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using UnityEngine;

namespace Brarorix.Top.Common.Weapon
{
    public class Grenade : Projectile
    {
        [SerializeField] private float upForce = 3;
        [SerializeField] private float forwardForce = 10;

        public override void Launch(IProjectileCollisionReceiver receiver, int ownerId, float impactDamage,
            DamageType damageType, float autoDestroyTime = -1)
        {
            base.Launch(receiver, ownerId, impactDamage, damageType, autoDestroyTime);
            // This runs after base.Launch has zeroed the velocities, so with the defaults the
            // grenade starts from rest and gets an impulse of forward * 10 + up * 3.
            controlledRigidbody.AddForce(transform.forward * forwardForce + Vector3.up * upForce, ForceMode.Impulse);
        }
    }
}
