/*
 * Projectile that flies in a straight line at a fixed speed along the forward direction it had
 * when launched.
 */
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using UnityEngine;

namespace Brarorix.Top.Common.Weapon
{
    public class Rocket : Projectile
    {
        [SerializeField] private float speed = 30f;

        private Vector3 dir;
        
        public float GetSpeed()
        {
            return speed;
        }

        public override void Launch(IProjectileCollisionReceiver receiver, int ownerId, float impactDamage, DamageType damageType, float autoDestroyTime = -1)
        {
            base.Launch(receiver, ownerId, impactDamage, damageType, autoDestroyTime);
            // Captures forward once, so rotating the rocket after launch does not change its path;
            // before Launch dir is zero and the rocket does not move.
            dir = this.transform.forward;
        }

        public override void ProceedOnFixedUpdate()
        {
            base.ProceedOnFixedUpdate();
            // Sets the rigidbody position directly each call; with speed 30 and a deltaTime of
            // 0.02, each call moves 0.6 units.
            controlledRigidbody.position += dir * (Time.deltaTime * speed);
        }
    }
}
