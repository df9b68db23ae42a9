/*
 * A physics projectile reports hits and expiry to an IProjectileCollisionReceiver. Launch resets
 * the rigidbody's motion, stores the receiver, owner, damage and damage type, and starts the
 * lifetime clock. ProceedOnFixedUpdate must be called from outside; once the lifetime has passed,
 * it reports a result with target id -1. Real collisions and forced hits send the receiver the
 * same result type with the hit point, direction and target id. Before any Launch, collision
 * reports are dropped because no receiver is set.
 */
using Brarorix.Top.Mission.Explosion;
using Brarorix.Top.Mission.RuntimeID;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using UnityEngine;

namespace Brarorix.Top.Common.Weapon
{
    public class Projectile : MonoBehaviour
    {
        /// <summary>
        /// Protected so subclasses can push the projectile after launch, as Grenade does.
        /// </summary>
        [SerializeField] protected Rigidbody controlledRigidbody;
        [SerializeField] private float autoDestroyDelay = 15f;

        [SerializeField] private ExplosionType type;

        /// <summary>
        /// Time.time at the last Launch; the lifetime check measures from here.
        /// </summary>
        protected float StartTime;

        private IProjectileCollisionReceiver receiver;
        private int ownerID;
        private float damage;
        private DamageType damageType;
        /// <summary>
        /// A value of 0 or below means the serialized autoDestroyDelay applies; a positive value
        /// replaces it for the current flight.
        /// </summary>
        private float customAutoDestroyDelay = -1;

        public int OwnerID { get => ownerID; }
        public float ImpactDamage { get => damage; }
        public DamageType DamageType { get => damageType; }
        public ExplosionType ExplosionType { get => type; }

        /// <summary>
        /// Writes both the rigidbody and the transform so the two agree before the next physics
        /// step.
        /// </summary>
        public void SetPosition(Vector3 pos) 
        {
            controlledRigidbody.position = pos;
            transform.position = pos;
        }

        public void SetRotation(Quaternion rot)
        {
            controlledRigidbody.rotation = rot;
            transform.rotation = rot;
        }

        public virtual void Launch(IProjectileCollisionReceiver receiver, int ownerID, float impactDamage,
            DamageType damageType, float autoDestroyTime = -1)
        {
            // Clears any motion left from before, so every launch starts from rest.
            controlledRigidbody.velocity = Vector3.zero;
            controlledRigidbody.angularVelocity = Vector3.zero;
            StartTime = Time.time;
            this.receiver = receiver;
            this.ownerID = ownerID;
            this.damageType = damageType;
            damage = impactDamage;
            customAutoDestroyDelay = autoDestroyTime;
        }

        public virtual void ProceedOnFixedUpdate()
        {
            // A Launch with autoDestroyTime 3 expires 3 seconds after StartTime; with -1 or 0 the
            // serialized 15 seconds apply.
            if (Time.time - StartTime >= (customAutoDestroyDelay > 0 ? customAutoDestroyDelay : autoDestroyDelay))
            {
                // Target id -1 marks an expiry with nothing hit; the position and direction are
                // the projectile's own.
                ProjectileCollisionEnterResult result = new ProjectileCollisionEnterResult()
                {
                    projectile = this,
                    HitPosition = transform.position,
                    ShootDirection = transform.forward,
                    ShootedHittableID = -1,
                };
                // Cleared before notifying, so later checks use autoDestroyDelay until another
                // Launch sets a custom time.
                customAutoDestroyDelay = -1;
                receiver.OnProjectileCollisionEnter(result);
            }
        }

        /// <summary>
        /// Lets other code report a hit with an explicit target id and direction through the same
        /// receiver path as a physics collision.
        /// </summary>
        public void ForceOnCollisionEnter(int id, Vector3 hitPosition, Vector3 hitDirection)
        {
            if (receiver == null)
            {
                return;
            }

            ProjectileCollisionEnterResult result = new ProjectileCollisionEnterResult()
            {
                projectile = this,
                HitPosition = hitPosition,
                ShootDirection = hitDirection,
                ShootedHittableID = id,
            };
            receiver.OnProjectileCollisionEnter(result);
        }

        private void OnCollisionEnter(Collision other)
        {
            if (receiver == null)
            {
                return;
            }

            // The target id is read from an IWithID on the root of the hit collider's hierarchy,
            // or is -1 when the root has none.
            IWithID hitReceiver = other.collider.transform.root.GetComponent<IWithID>();
            int receiverId = hitReceiver == null ? -1 : hitReceiver.ID;

            
            // Only the first contact is used, and the reported direction is the negated contact
            // normal.
            ContactPoint contact = other.contacts[0];
            ProjectileCollisionEnterResult result = new ProjectileCollisionEnterResult()
            {
                projectile = this,
                HitPosition = contact.point,
                ShootDirection = -contact.normal,
                ShootedHittableID = receiverId,
            };
            receiver.OnProjectileCollisionEnter(result);
        }
    }
}
