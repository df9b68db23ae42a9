using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Common.Weapon;
using Brarorix.Top.Global.Sound;
using Brarorix.Top.Mission.Battlefield;
using Brarorix.Top.Mission.Explosion;
using Brarorix.Top.Mission.PlayerShoot;
using Brarorix.Top.Mission.RuntimeID;
using Brarorix.Top.Mission.UniversalDialing;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using UnityEngine;

namespace Brarorix.Top.Mission.NPC.NPCShoot
{
    /// <summary>
    /// Shots of the smart NPCs. A ranged shot is a set of rays, each scattered within the weapon's
    /// start scatter, that hit at once; a projectile shot launches a pooled projectile that this
    /// manager steps each FixedUpdate and that explodes where it lands. The ammo, reload and fire
    /// rate state lives in each NPC's NPCWeaponConfig.
    /// </summary>
    [Singleton]
    public class NPCShootManager : MonoBehaviour, INPCShootManager, IProjectileCollisionReceiver
    {
        /// <summary>
        /// Layer the shooter's own colliders are moved to while its rays are cast.
        /// </summary>
        private const int IgnoreRaycastLayer = 2;

        /// <summary>
        /// Slack for the time checks, so a wait of exactly n frames is not lost to float error.
        /// </summary>
        private const float TimeTolerance = 0.001f;

        /// <summary>
        /// What the bullets can hit or be stopped by.
        /// </summary>
        [SerializeField] private LayerMask shootLayerMask = Physics.DefaultRaycastLayers;

        /// <summary>
        /// What blocks an NPC's view of its target.
        /// </summary>
        [SerializeField] private LayerMask visionLayerMask = Physics.DefaultRaycastLayers;

        [Inject] private IUniversalDialer universalDialer;
        [Inject] private IBattlefieldManager battlefieldManager;
        [Inject] private IPoolManager poolManager;
        [Inject] private IExplosionManager explosionManager;
        [Inject] private ISoundManager soundManager;

        private readonly List<Projectile> flyingProjectiles = new List<Projectile>();
        private readonly List<Projectile> steppedProjectiles = new List<Projectile>();
        private readonly List<GameObject> hiddenShooterObjects = new List<GameObject>();
        private readonly List<int> hiddenShooterLayers = new List<int>();

        /// <summary>
        /// An empty clip is never available. The first check on it starts the reload (sets
        /// RechargeStartTime); once ShootUtils.GetRechargeTime has passed, the clip is refilled
        /// from ExistingAmmo and RechargeStartTime is -1 again. With rounds in the clip, shots are
        /// at least 1 / FireRate seconds apart. Weapons without ammo are never available.
        /// </summary>
        public bool IsAvailableToShoot(NPCWeaponConfig weaponConfig)
        {
            if (!(weaponConfig.Weapon is IRangeWeapon rangeWeapon))
            {
                return false;
            }

            if (weaponConfig.CartridgeAmmo <= 0)
            {
                if (weaponConfig.ExistingAmmo <= 0)
                {
                    return false;
                }

                if (weaponConfig.RechargeStartTime < 0f)
                {
                    weaponConfig.RechargeStartTime = Time.time;
                    return false;
                }

                if (Time.time - weaponConfig.RechargeStartTime + TimeTolerance < ShootUtils.GetRechargeTime(rangeWeapon))
                {
                    return false;
                }

                int loaded = Mathf.Min(rangeWeapon.CartridgeClipSize, weaponConfig.ExistingAmmo);
                weaponConfig.CartridgeAmmo += loaded;
                weaponConfig.ExistingAmmo -= loaded;
                weaponConfig.RechargeStartTime = -1f;
                weaponConfig.RechargeInProgress = false;

                if (weaponConfig.CartridgeAmmo <= 0)
                {
                    return false;
                }
            }

            return rangeWeapon.FireRate <= 0f
                   || Time.time - weaponConfig.LastShootTime + TimeTolerance >= 1f / rangeWeapon.FireRate;
        }

        /// <summary>
        /// True when nothing on the vision layers lies between the shoot position and the target's
        /// aim point, or when the first thing there is the target itself.
        /// </summary>
        public bool TargetInVision(Vector3 shootPosition, Transform target, Vector3 targetOffset)
        {
            if (target == null)
            {
                return false;
            }

            Vector3 targetPoint = target.position + targetOffset;
            if (!Physics.Linecast(shootPosition, targetPoint, out RaycastHit hit, visionLayerMask,
                    QueryTriggerInteraction.Ignore))
            {
                return true;
            }

            return IsPartOfTarget(hit.collider, target);
        }

        /// <summary>
        /// Fires one round: BulletsCount rays from the shoot position, each within StartScatter
        /// degrees of the direction and up to MaxRange, passing the shooter's own colliders. A ray
        /// whose first hit is a Hittable hits that Hittable's owner at once through its hit
        /// receiver; anything else stops it. The shot is heard around the shoot position within
        /// the weapon's AlarmRange.
        /// </summary>
        public void NPCShoot(int id, NPCWeaponConfig weaponConfig, Transform muzzleTransform, Vector3 shootPosition,
            Vector3 shootDirection)
        {
            if (!(weaponConfig.Weapon is IRangeWeapon rangeWeapon))
            {
                return;
            }

            Vector3 direction = shootDirection.sqrMagnitude > 0f
                ? shootDirection.normalized
                : (muzzleTransform != null ? muzzleTransform.forward : Vector3.forward);

            HideShooterColliders(id, muzzleTransform);
            int mask = shootLayerMask.value & ~(1 << IgnoreRaycastLayer);
            int bulletsCount = Mathf.Max(1, rangeWeapon.BulletsCount);
            for (int i = 0; i < bulletsCount; i++)
            {
                Vector3 bulletDirection = Scatter(direction, rangeWeapon.StartScatter);
                if (Physics.Raycast(shootPosition, bulletDirection, out RaycastHit hit, rangeWeapon.MaxRange, mask,
                        QueryTriggerInteraction.Ignore))
                {
                    HitTarget(id, rangeWeapon, hit, bulletDirection);
                }
            }
            RestoreShooterColliders();

            SpendRound(id, weaponConfig, rangeWeapon, shootPosition);
        }

        /// <summary>
        /// Launches the weapon's projectile from the muzzle toward the target. A projectile of
        /// known speed (a rocket) aims where the target will be when it arrives, taking
        /// targetDeltaPosition as the target's move per physics step.
        /// </summary>
        public void ShootProjectile(int id, NPCWeaponConfig weaponConfig, Transform muzzleTransform,
            Vector3 shootPosition, Vector3 targetPosition, Vector3 targetDeltaPosition)
        {
            if (!(weaponConfig.Weapon is NPCProjectileWeaponInfo projectileWeapon)
                || projectileWeapon.ProjectilePrefab == null)
            {
                return;
            }

            Vector3 startPosition = muzzleTransform != null ? muzzleTransform.position : shootPosition;
            Vector3 aimPoint = GetLeadPoint(projectileWeapon.ProjectilePrefab, startPosition, targetPosition,
                targetDeltaPosition);
            Vector3 direction = aimPoint - startPosition;
            if (direction.sqrMagnitude <= 0f)
            {
                direction = muzzleTransform != null ? muzzleTransform.forward : Vector3.forward;
            }

            Projectile projectile = poolManager.GetFromPool(projectileWeapon.ProjectilePrefab);
            projectile.SetPosition(startPosition);
            projectile.SetRotation(Quaternion.LookRotation(direction.normalized));
            projectile.Launch(this, id, projectileWeapon.Damage, projectileWeapon.DmgType);
            flyingProjectiles.Add(projectile);

            SpendRound(id, weaponConfig, projectileWeapon, shootPosition);
        }

        /// <summary>
        /// A projectile touching its own shooter flies on. Otherwise it is spent: a target it
        /// struck takes its impact damage, an explosion of its type goes off where it landed (or
        /// where it was when its time ran out), and it goes back to the pool.
        /// </summary>
        public void OnProjectileCollisionEnter(ProjectileCollisionEnterResult projectileCollisionEnterResult)
        {
            Projectile projectile = projectileCollisionEnterResult.projectile;
            if (projectile == null || !flyingProjectiles.Contains(projectile))
            {
                return;
            }

            int targetId = projectileCollisionEnterResult.ShootedHittableID;
            if (targetId != -1 && targetId == projectile.OwnerID)
            {
                return;
            }

            flyingProjectiles.Remove(projectile);

            if (targetId != -1)
            {
                universalDialer.Dial<IHitReceiverManager>(targetId).Hit(targetId, projectile.OwnerID,
                    projectile.ImpactDamage, projectile.DamageType, projectileCollisionEnterResult.HitPosition,
                    projectileCollisionEnterResult.ShootDirection);
            }

            explosionManager.InitExplosion(projectile.ExplosionType, projectileCollisionEnterResult.HitPosition);
            poolManager.ReturnToPool(projectile.gameObject);
        }

        /// <summary>
        /// Steps a copy of the list, because a step may spend its projectile.
        /// </summary>
        private void FixedUpdate()
        {
            if (flyingProjectiles.Count == 0)
            {
                return;
            }

            steppedProjectiles.Clear();
            steppedProjectiles.AddRange(flyingProjectiles);
            for (int i = 0; i < steppedProjectiles.Count; i++)
            {
                Projectile projectile = steppedProjectiles[i];
                if (projectile == null)
                {
                    flyingProjectiles.Remove(projectile);
                    continue;
                }

                if (flyingProjectiles.Contains(projectile))
                {
                    projectile.ProceedOnFixedUpdate();
                }
            }
        }

        /// <summary>
        /// One round leaves the clip, the shot is timed for the fire rate, heard, and registered
        /// on the battlefield.
        /// </summary>
        private void SpendRound(int id, NPCWeaponConfig weaponConfig, IRangeWeapon weapon, Vector3 shootPosition)
        {
            weaponConfig.CartridgeAmmo = Mathf.Max(0, weaponConfig.CartridgeAmmo - 1);
            weaponConfig.LastShootTime = Time.time;

            soundManager.Play(weapon.ShootSound, shootPosition);
            battlefieldManager.RegisterSource(id, BfSourceType.NPCShoot, shootPosition, weapon.AlarmRange);
        }

        /// <summary>
        /// Only a Hittable is hit; its owner is the nearest IWithID at or above it.
        /// </summary>
        private void HitTarget(int shooterId, IWeapon weapon, RaycastHit hit, Vector3 direction)
        {
            Hittable hittable = hit.collider.GetComponent<Hittable>();
            if (hittable == null)
            {
                return;
            }

            IWithID target = hittable.GetComponentInParent<IWithID>();
            if (target == null)
            {
                return;
            }

            universalDialer.Dial<IHitReceiverManager>(target.ID)
                .Hit(target.ID, shooterId, weapon.Damage, weapon.DmgType, hit.point, direction);
        }

        /// <summary>
        /// A random direction within maxAngle degrees of the given one.
        /// </summary>
        private static Vector3 Scatter(Vector3 direction, float maxAngle)
        {
            if (maxAngle <= 0f)
            {
                return direction;
            }

            Vector2 offset = Random.insideUnitCircle * maxAngle;
            return Quaternion.LookRotation(direction) * Quaternion.Euler(offset.y, offset.x, 0f) * Vector3.forward;
        }

        /// <summary>
        /// Where a projectile of known speed meets a target that keeps its pace; other projectiles
        /// aim at the target itself.
        /// </summary>
        private static Vector3 GetLeadPoint(Projectile projectilePrefab, Vector3 startPosition, Vector3 targetPosition,
            Vector3 targetDeltaPosition)
        {
            if (!(projectilePrefab is Rocket rocket) || rocket.GetSpeed() <= 0f || Time.fixedDeltaTime <= 0f)
            {
                return targetPosition;
            }

            float flightTime = Vector3.Distance(startPosition, targetPosition) / rocket.GetSpeed();
            return targetPosition + targetDeltaPosition * (flightTime / Time.fixedDeltaTime);
        }

        private static bool IsPartOfTarget(Collider collider, Transform target)
        {
            if (collider.transform.IsChildOf(target))
            {
                return true;
            }

            IWithID hitOwner = collider.GetComponentInParent<IWithID>();
            IWithID targetOwner = target.GetComponentInParent<IWithID>();
            return hitOwner != null && targetOwner != null && hitOwner.ID == targetOwner.ID;
        }

        /// <summary>
        /// The shooter is the IWithID above the muzzle that carries the shooter's id; its colliders
        /// are moved to the Ignore Raycast layer until RestoreShooterColliders.
        /// </summary>
        private void HideShooterColliders(int shooterId, Transform muzzleTransform)
        {
            hiddenShooterObjects.Clear();
            hiddenShooterLayers.Clear();

            if (muzzleTransform == null)
            {
                return;
            }

            IWithID shooter = muzzleTransform.GetComponentInParent<IWithID>();
            if (shooter == null || shooter.ID != shooterId || !(shooter is Component shooterComponent))
            {
                return;
            }

            foreach (Collider collider in shooterComponent.GetComponentsInChildren<Collider>())
            {
                GameObject colliderObject = collider.gameObject;
                hiddenShooterObjects.Add(colliderObject);
                hiddenShooterLayers.Add(colliderObject.layer);
                colliderObject.layer = IgnoreRaycastLayer;
            }
        }

        /// <summary>
        /// Restored in reverse, so an object with several colliders gets its first saved layer.
        /// </summary>
        private void RestoreShooterColliders()
        {
            for (int i = hiddenShooterObjects.Count - 1; i >= 0; i--)
            {
                if (hiddenShooterObjects[i] != null)
                {
                    hiddenShooterObjects[i].layer = hiddenShooterLayers[i];
                }
            }

            hiddenShooterObjects.Clear();
            hiddenShooterLayers.Clear();
        }
    }
}
