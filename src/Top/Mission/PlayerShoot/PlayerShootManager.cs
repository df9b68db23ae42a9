using System;
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Input;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Common.Weapon;
using Brarorix.Top.Global.Sound;
using Brarorix.Top.Global.VFX;
using Brarorix.Top.Mission.Actor;
using Brarorix.Top.Mission.Battlefield;
using Brarorix.Top.Mission.Camera;
using Brarorix.Top.Mission.DefaultUI;
using Brarorix.Top.Mission.Explosion;
using Brarorix.Top.Mission.Inventory;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.RuntimeID;
using Brarorix.Top.Mission.UniversalDialing;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Brarorix.Top.Mission.PlayerShoot
{
    /// <summary>
    /// Fires the player's weapons while the trigger is held. On foot the current inventory weapon
    /// shoots along the camera's shoot ray (the crosshair); in a vehicle the slot weapons fire from
    /// their muzzles towards the crosshair, slot 0 on Shoot and slot 1 on Fire2, turned no further
    /// than the bound angles allow. Bullets are rays dialed to the hit object's manager;
    /// projectiles come from the pool, are stepped here each physics step and explode where they
    /// report a hit.
    /// </summary>
    [Singleton]
    [PostResolveDependency(typeof(IInputManager))]
    public class PlayerShootManager : MonoBehaviour, IPlayerShootManager, IProjectileCollisionReceiver, IPostResolved
    {
        /// <summary>
        /// Slot 0 fires on Shoot and slot 1 on Fire2.
        /// </summary>
        private const int SlotCount = 2;
        /// <summary>
        /// Scatter (degrees) a shot adds at stability 0; stability 1 adds none.
        /// </summary>
        private const float MaxScatterGrowthPerShot = 2f;
        /// <summary>
        /// Most scatter (degrees) that shots can add on top of the weapon's start scatter.
        /// </summary>
        private const float MaxAddedScatter = 10f;
        /// <summary>
        /// How many of the shooter's own colliders one ray may pass through before it gives up.
        /// </summary>
        private const int MaxCastSteps = 8;
        /// <summary>
        /// Step past a skipped collider's surface, so the next cast starts inside it and ignores
        /// it.
        /// </summary>
        private const float SkipOffset = 0.01f;
        /// <summary>
        /// Gap left between a launched projectile and the thrower's collider.
        /// </summary>
        private const float LaunchClearance = 0.05f;
        /// <summary>
        /// Bound angle (radians) that means no limit.
        /// </summary>
        private const float NoBoundAngle = Mathf.PI;
        private const int NoTargetID = -1;

        /// <summary>
        /// Layers that bullets and the aim ray hit; triggers are always ignored.
        /// </summary>
        [SerializeField] private LayerMask shootLayerMask = Physics.DefaultRaycastLayers;

        [Inject] private IInputManager inputManager;
        [Inject] private IInventoryManager inventoryManager;
        [Inject] private ICurrentActorProcessor currentActorProcessor;
        [Inject] private IPlayerManager playerManager;
        [Inject] private ICameraManager cameraManager;
        [Inject] private IUniversalDialer universalDialer;
        [Inject] private IDefaultUIController defaultUIController;
        [Inject] private IPoolManager poolManager;
        [Inject] private IExplosionManager explosionManager;
        [Inject] private IBattlefieldManager battlefieldManager;
        [Inject] private IVFXManager vfxManager;
        [Inject] private ISoundManager soundManager;

        private readonly Gun onFootGun = new Gun();
        private readonly Gun[] slotGuns = new Gun[SlotCount];
        private readonly List<Projectile> activeProjectiles = new List<Projectile>();
        private List<Collider> playerColliders = new List<Collider>();

        private readonly ShotTracerVFXParameters tracerVFXParams = new ShotTracerVFXParameters();
        private readonly ParentedVFXParameters muzzleVFXParams = new ParentedVFXParameters();
        private readonly SimpleDirectedVFXParameters dustVFXParams =
            new SimpleDirectedVFXParameters(VisualEffectType.HitDust);

        private bool shootInput;
        private bool fire2Input;
        private bool aimShoot;
        private bool isShooting;
        private float xMaxAngle = NoBoundAngle;
        private float yMaxAngle = NoBoundAngle;
        private float lastCrosshairScatter = -1f;

        public void PostResolved()
        {
            inputManager.SubscribeToInputEvent(InputType.Shoot, UpdateShootInput);
            inputManager.SubscribeToInputEvent(InputType.Fire2, UpdateFire2Input);
        }

        /// <summary>
        /// True while a trigger is held (Shoot, Fire2 for a slot weapon, or aim shooting) and the
        /// current actor may shoot.
        /// </summary>
        public bool IsShooting()
        {
            return isShooting;
        }

        /// <summary>
        /// Limits (radians) how far a slot weapon turns its shots away from its muzzle's forward:
        /// x to each side, y up and down.
        /// </summary>
        public void SetBoundAngels(float xMaxAngle, float yMaxAngle)
        {
            this.xMaxAngle = Mathf.Abs(xMaxAngle);
            this.yMaxAngle = Mathf.Abs(yMaxAngle);
        }

        /// <summary>
        /// While on, the weapon fires as if Shoot were held.
        /// </summary>
        public void SetAimShoot(bool stat)
        {
            aimShoot = stat;
        }

        /// <summary>
        /// While any slot holds a weapon, the triggers fire the slots instead of the inventory's
        /// current weapon. The weapon must be ranged; its shots leave the muzzles in turn.
        /// </summary>
        public void EquipSlotWeapon(IWeapon newSlotWeapon, Transform[] muzzles, int slotNumber = 0)
        {
            if (slotNumber < 0 || slotNumber >= SlotCount)
            {
                throw new ArgumentOutOfRangeException(nameof(slotNumber), slotNumber,
                    $"Only slots 0 to {SlotCount - 1} have a trigger.");
            }

            if (!(newSlotWeapon is IRangeWeapon rangeWeapon))
            {
                throw new ArgumentException("A slot weapon must be a ranged weapon.", nameof(newSlotWeapon));
            }

            var gun = new Gun { Muzzles = muzzles ?? new Transform[0] };
            ResetGun(gun, rangeWeapon);
            slotGuns[slotNumber] = gun;
        }

        /// <summary>
        /// Empties every slot and lifts the bound angles, so the triggers fire the inventory's
        /// weapon again.
        /// </summary>
        public void UnequipAllVehicleSlotWeapon()
        {
            for (var i = 0; i < slotGuns.Length; i++)
            {
                slotGuns[i] = null;
            }

            xMaxAngle = NoBoundAngle;
            yMaxAngle = NoBoundAngle;
        }

        /// <summary>
        /// A projectile that reports a hit (or its timeout) deals its impact damage to a hit
        /// object with an id, explodes and goes back to the pool. Touching its own shooter or the
        /// shooter's vehicle does not set it off.
        /// </summary>
        public void OnProjectileCollisionEnter(ProjectileCollisionEnterResult projectileCollisionEnterResult)
        {
            var projectile = projectileCollisionEnterResult.projectile;
            if (projectile == null || !activeProjectiles.Contains(projectile))
            {
                return;
            }

            var hitID = projectileCollisionEnterResult.ShootedHittableID;
            if (hitID != NoTargetID && IsOwnID(hitID))
            {
                return;
            }

            activeProjectiles.Remove(projectile);
            if (hitID != NoTargetID)
            {
                universalDialer.Dial<IHitReceiverManager>(hitID).Hit(hitID, projectile.OwnerID,
                    projectile.ImpactDamage, projectile.DamageType, projectileCollisionEnterResult.HitPosition,
                    projectileCollisionEnterResult.ShootDirection);
            }

            explosionManager.InitExplosion(projectile.ExplosionType, projectileCollisionEnterResult.HitPosition);
            poolManager.ReturnToPool(projectile);
        }

        private void Update()
        {
            SyncOnFootWeapon();

            var canShoot = currentActorProcessor.CurrentActorCanShoot();
            isShooting = false;

            if (HasSlotWeapons())
            {
                for (var i = 0; i < slotGuns.Length; i++)
                {
                    var gun = slotGuns[i];
                    if (gun == null)
                    {
                        continue;
                    }

                    var triggerHeld = i == 0 ? shootInput : fire2Input;
                    ProcessGun(gun, triggerHeld, canShoot, false);
                }

                return;
            }

            ProcessGun(onFootGun, shootInput || aimShoot, canShoot, true);
            UpdateCrosshairScatter();
        }

        private void FixedUpdate()
        {
            // Backwards, since a projectile that times out reports and leaves the list during its
            // own step.
            for (var i = activeProjectiles.Count - 1; i >= 0; i--)
            {
                if (i < activeProjectiles.Count)
                {
                    activeProjectiles[i].ProceedOnFixedUpdate();
                }
            }
        }

        /// <summary>
        /// The input manager outlives the mission scene, so the handlers are taken off, and
        /// projectiles still flying go back to the pool.
        /// </summary>
        private void OnDestroy()
        {
            if (inputManager != null)
            {
                inputManager.UnsubscribeFromInputEvent(InputType.Shoot, UpdateShootInput);
                inputManager.UnsubscribeFromInputEvent(InputType.Fire2, UpdateFire2Input);
            }

            if (poolManager != null)
            {
                for (var i = 0; i < activeProjectiles.Count; i++)
                {
                    poolManager.ReturnToPool(activeProjectiles[i]);
                }
            }

            activeProjectiles.Clear();
        }

        /// <summary>
        /// Fires the gun when its trigger is held and its next shot is due; a gun that did not
        /// fire this frame lets its scatter recover.
        /// </summary>
        private void ProcessGun(Gun gun, bool triggerHeld, bool canShoot, bool onFoot)
        {
            var fired = false;
            if (!triggerHeld)
            {
                gun.WaitRelease = false;
            }
            else if (canShoot)
            {
                isShooting = true;
                if (IsShotDue(gun))
                {
                    fired = onFoot ? ShootOnFoot(gun) : ShootSlot(gun);
                }
            }

            if (!fired)
            {
                RecoverScatter(gun);
            }
        }

        /// <summary>
        /// The inventory's weapon, fired along the camera's shoot ray. Range counts from the
        /// player, not from the camera behind.
        /// </summary>
        private bool ShootOnFoot(Gun gun)
        {
            if (!inventoryManager.IsAvailableToShoot() || !(inventoryManager.GetCurrentWeapon() is IRangeWeapon weapon))
            {
                return false;
            }

            var presenter = playerManager.GetCurrentPlayerPresenter();
            var shootRay = cameraManager.GetShootRay();
            var cameraToPlayer = Mathf.Max(0f,
                Vector3.Dot(playerManager.GetPlayerPosition() - shootRay.origin, shootRay.direction));
            var range = cameraToPlayer + weapon.MaxRange;

            var muzzle = presenter.GetMuzzleTransform();
            var muzzlePosition = muzzle != null
                ? muzzle.position
                : shootRay.origin + shootRay.direction * cameraToPlayer;

            Vector3 hitPosition;
            if (weapon is ProjectileResultingWeapon projectileWeapon)
            {
                hitPosition = GetAimPoint(shootRay, range);
                var direction = hitPosition - muzzlePosition;
                var launchPosition = GetClearLaunchPosition(presenter, muzzlePosition, direction);
                LaunchProjectile(projectileWeapon, launchPosition, direction);
            }
            else
            {
                hitPosition = FireBullets(gun, weapon, shootRay.origin, shootRay.direction, range, muzzlePosition);
            }

            CompleteShot(gun, weapon, muzzle, presenter.GetSubShootVFXPoint(), muzzlePosition, hitPosition);
            return true;
        }

        /// <summary>
        /// A slot weapon, fired from its next muzzle towards the point under the crosshair.
        /// </summary>
        private bool ShootSlot(Gun gun)
        {
            if (gun.Muzzles.Length == 0 || !inventoryManager.IsAvailableToShoot())
            {
                return false;
            }

            var weapon = gun.Weapon;
            var muzzle = gun.Muzzles[gun.NextMuzzle];
            gun.NextMuzzle = (gun.NextMuzzle + 1) % gun.Muzzles.Length;

            var muzzlePosition = muzzle.position;
            var shootRay = cameraManager.GetShootRay();
            var cameraToMuzzle = Mathf.Max(0f, Vector3.Dot(muzzlePosition - shootRay.origin, shootRay.direction));
            var aimPoint = GetAimPoint(shootRay, cameraToMuzzle + weapon.MaxRange);
            var direction = ClampToBounds(muzzle, aimPoint - muzzlePosition);

            Vector3 hitPosition;
            if (weapon is ProjectileResultingWeapon projectileWeapon)
            {
                LaunchProjectile(projectileWeapon, muzzlePosition, direction);
                hitPosition = aimPoint;
            }
            else
            {
                hitPosition = FireBullets(gun, weapon, muzzlePosition, direction, weapon.MaxRange, muzzlePosition);
            }

            CompleteShot(gun, weapon, muzzle, null, muzzlePosition, hitPosition);
            return true;
        }

        /// <summary>
        /// BulletsCount rays, each turned at random within the gun's scatter cone. A ray that hits
        /// an object with an id is dialed to that object's hit receiver; one that hits anything else
        /// raises dust. Returns where the first ray ended.
        /// </summary>
        private Vector3 FireBullets(Gun gun, IRangeWeapon weapon, Vector3 origin, Vector3 direction, float range,
            Vector3 tracerStart)
        {
            var bulletsCount = Mathf.Max(1, weapon.BulletsCount);
            var firstEnd = origin + direction * range;
            for (var i = 0; i < bulletsCount; i++)
            {
                var bulletDirection = ScatterDirection(direction, gun.Scatter);
                Vector3 end;
                if (CastShot(origin, bulletDirection, range, out var hit, out var targetID))
                {
                    end = hit.point;
                    if (targetID != NoTargetID)
                    {
                        HitTarget(targetID, weapon, hit.point, bulletDirection);
                    }
                    else
                    {
                        PlayDust(hit.point, hit.normal);
                    }
                }
                else
                {
                    end = origin + bulletDirection * range;
                }

                PlayTracer(weapon.TracerType, tracerStart, end);
                if (i == 0)
                {
                    firstEnd = end;
                }
            }

            return firstEnd;
        }

        /// <summary>
        /// The hit mark shows only when the target was alive before this hit.
        /// </summary>
        private void HitTarget(int targetID, IRangeWeapon weapon, Vector3 hitPosition, Vector3 direction)
        {
            var receiver = universalDialer.Dial<IHitReceiverManager>(targetID);
            var isLively = receiver.IsHitTargetLivelyAndNotDead(targetID, hitPosition, direction);
            receiver.Hit(targetID, playerManager.GetPlayerID(), weapon.Damage, weapon.DmgType, hitPosition, direction);
            if (isLively)
            {
                defaultUIController.ActivateHitMark();
            }
        }

        /// <summary>
        /// A projectile from the pool, turned along the shot and launched with the weapon's damage.
        /// </summary>
        private void LaunchProjectile(ProjectileResultingWeapon weapon, Vector3 position, Vector3 direction)
        {
            var rotation = direction.sqrMagnitude > 0f ? Quaternion.LookRotation(direction) : Quaternion.identity;
            var projectile = poolManager.GetFromPool(weapon.ProjectilePrefab, position, rotation);
            projectile.SetPosition(position);
            projectile.SetRotation(rotation);
            projectile.Launch(this, playerManager.GetPlayerID(), weapon.Damage, weapon.DmgType);
            activeProjectiles.Add(projectile);
        }

        /// <summary>
        /// After the shot itself: ammo, the actor's shoot event, sound, muzzle effects, the alarm
        /// around the player, more scatter and the time of the next shot.
        /// </summary>
        private void CompleteShot(Gun gun, IRangeWeapon weapon, Transform muzzle, Transform subShootPoint,
            Vector3 muzzlePosition, Vector3 hitPosition)
        {
            inventoryManager.DecreaseAmmo();
            currentActorProcessor.HandleInteractEvent(new PlayerShootEvent { HitPosition = hitPosition });
            soundManager.Play(weapon.ShootSound, muzzlePosition);

            PlayParented(weapon.MuzzleFireType, muzzle);
            PlayParented(weapon.SubShootVFXType, subShootPoint);

            battlefieldManager.RegisterSource(playerManager.GetPlayerID(), BfSourceType.PlayerShoot,
                playerManager.GetPlayerPosition(), weapon.AlarmRange);

            var growth = MaxScatterGrowthPerShot * (1f - Mathf.Clamp01(weapon.Stability));
            gun.Scatter = Mathf.Min(gun.Scatter + growth, weapon.StartScatter + MaxAddedScatter);
            ScheduleNextShot(gun, weapon);
        }

        /// <summary>
        /// The first non-own, non-trigger hit along the ray within range, or the ray's end.
        /// </summary>
        private Vector3 GetAimPoint(Ray ray, float range)
        {
            return CastShot(ray.origin, ray.direction, range, out var hit, out _)
                ? hit.point
                : ray.origin + ray.direction * range;
        }

        /// <summary>
        /// Raycast that passes through the player's own colliders and those of the player's vehicle
        /// (both found by the id on the hit collider's root). targetID is that root's id, or -1.
        /// </summary>
        private bool CastShot(Vector3 origin, Vector3 direction, float range, out RaycastHit hit, out int targetID)
        {
            var start = origin;
            var rangeLeft = range;
            for (var i = 0; i < MaxCastSteps && rangeLeft > 0f; i++)
            {
                if (!Physics.Raycast(start, direction, out hit, rangeLeft, shootLayerMask,
                        QueryTriggerInteraction.Ignore))
                {
                    break;
                }

                var withID = hit.collider.transform.root.GetComponent<IWithID>();
                targetID = withID == null ? NoTargetID : withID.ID;
                if (targetID == NoTargetID || !IsOwnID(targetID))
                {
                    return true;
                }

                rangeLeft -= Vector3.Distance(start, hit.point) + SkipOffset;
                start = hit.point + direction * SkipOffset;
            }

            hit = default(RaycastHit);
            targetID = NoTargetID;
            return false;
        }

        private bool IsOwnID(int id)
        {
            return id == playerManager.GetPlayerID() || currentActorProcessor.IsCarIDPlayer(id);
        }

        /// <summary>
        /// Moves a launch point that lies inside one of the player's colliders out along the
        /// launch direction, so the projectile does not start inside its thrower.
        /// </summary>
        private Vector3 GetClearLaunchPosition(IPlayerPresenter presenter, Vector3 position, Vector3 direction)
        {
            if (direction.sqrMagnitude <= 0f)
            {
                return position;
            }

            var dir = direction.normalized;
            playerColliders.Clear();
            presenter.GetPlayerColliders(ref playerColliders);
            for (var i = 0; i < playerColliders.Count; i++)
            {
                var coll = playerColliders[i];
                if (coll == null || !coll.enabled || coll.isTrigger)
                {
                    continue;
                }

                var bounds = coll.bounds;
                if (bounds.Contains(position))
                {
                    position += dir * (GetExitDistance(bounds, position, dir) + LaunchClearance);
                }
            }

            return position;
        }

        /// <summary>
        /// The direction turned back within the bound angles around the muzzle's forward.
        /// </summary>
        private Vector3 ClampToBounds(Transform muzzle, Vector3 direction)
        {
            if (direction.sqrMagnitude <= 0f)
            {
                return muzzle.forward;
            }

            var local = muzzle.InverseTransformDirection(direction.normalized);
            var yaw = Mathf.Atan2(local.x, local.z);
            var pitch = Mathf.Atan2(local.y, new Vector2(local.x, local.z).magnitude);
            yaw = Mathf.Clamp(yaw, -xMaxAngle, xMaxAngle);
            pitch = Mathf.Clamp(pitch, -yMaxAngle, yMaxAngle);

            var cosPitch = Mathf.Cos(pitch);
            local = new Vector3(Mathf.Sin(yaw) * cosPitch, Mathf.Sin(pitch), Mathf.Cos(yaw) * cosPitch);
            return muzzle.TransformDirection(local);
        }

        private bool HasSlotWeapons()
        {
            for (var i = 0; i < slotGuns.Length; i++)
            {
                if (slotGuns[i] != null)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A new current weapon starts from its own start scatter and may fire at once.
        /// </summary>
        private void SyncOnFootWeapon()
        {
            var weapon = inventoryManager.GetCurrentWeapon() as IRangeWeapon;
            if (weapon != onFootGun.Weapon)
            {
                ResetGun(onFootGun, weapon);
            }
        }

        private static void ResetGun(Gun gun, IRangeWeapon weapon)
        {
            gun.Weapon = weapon;
            gun.Scatter = weapon != null ? weapon.StartScatter : 0f;
            gun.NextShotTime = 0f;
            gun.WaitRelease = false;
            gun.NextMuzzle = 0;
        }

        private static bool IsShotDue(Gun gun)
        {
            return !gun.WaitRelease && Time.time >= gun.NextShotTime;
        }

        /// <summary>
        /// Shots follow each other every 1/FireRate seconds while the trigger stays held; after a
        /// pause the count starts again from now. A weapon without a fire rate fires once per press.
        /// </summary>
        private static void ScheduleNextShot(Gun gun, IRangeWeapon weapon)
        {
            if (weapon.FireRate <= 0f)
            {
                gun.WaitRelease = true;
                return;
            }

            var interval = 1f / weapon.FireRate;
            var from = Time.time - gun.NextShotTime < interval ? gun.NextShotTime : Time.time;
            gun.NextShotTime = from + interval;
        }

        /// <summary>
        /// The added scatter fades back to the start scatter over ScatterRecoveryTime seconds.
        /// </summary>
        private static void RecoverScatter(Gun gun)
        {
            if (gun.Weapon == null)
            {
                return;
            }

            var startScatter = gun.Weapon.StartScatter;
            if (gun.Weapon.ScatterRecoveryTime <= 0f)
            {
                gun.Scatter = startScatter;
                return;
            }

            gun.Scatter = Mathf.MoveTowards(gun.Scatter, startScatter,
                MaxAddedScatter / gun.Weapon.ScatterRecoveryTime * Time.deltaTime);
        }

        /// <summary>
        /// The crosshair opens with the scatter shots have added: 0 at the start scatter, 1 at the
        /// most.
        /// </summary>
        private void UpdateCrosshairScatter()
        {
            var added = onFootGun.Weapon != null ? onFootGun.Scatter - onFootGun.Weapon.StartScatter : 0f;
            var value = Mathf.Clamp01(added / MaxAddedScatter);
            if (Mathf.Approximately(value, lastCrosshairScatter))
            {
                return;
            }

            lastCrosshairScatter = value;
            defaultUIController.SetCrosshairScatter(value);
        }

        private static Vector3 ScatterDirection(Vector3 direction, float scatterAngle)
        {
            if (scatterAngle <= 0f)
            {
                return direction;
            }

            var offset = Random.insideUnitCircle * Mathf.Tan(Mathf.Min(scatterAngle, 89f) * Mathf.Deg2Rad);
            var rotation = Quaternion.LookRotation(direction);
            return (direction + rotation * new Vector3(offset.x, offset.y, 0f)).normalized;
        }

        /// <summary>
        /// Distance along a unit direction from a point inside the box to where it leaves it.
        /// </summary>
        private static float GetExitDistance(Bounds bounds, Vector3 origin, Vector3 direction)
        {
            var exit = float.PositiveInfinity;
            var min = bounds.min;
            var max = bounds.max;
            for (var axis = 0; axis < 3; axis++)
            {
                var d = direction[axis];
                if (Mathf.Abs(d) < 1e-6f)
                {
                    continue;
                }

                var far = Mathf.Max((min[axis] - origin[axis]) / d, (max[axis] - origin[axis]) / d);
                exit = Mathf.Min(exit, far);
            }

            return float.IsPositiveInfinity(exit) ? 0f : Mathf.Max(0f, exit);
        }

        private void PlayTracer(string type, Vector3 start, Vector3 end)
        {
            if (IsNoEffect(type))
            {
                return;
            }

            var line = end - start;
            tracerVFXParams.Set(type);
            tracerVFXParams.Set(start, line.normalized, line.magnitude);
            vfxManager.EmitEffect(tracerVFXParams);
        }

        private void PlayParented(string type, Transform parent)
        {
            if (IsNoEffect(type) || parent == null)
            {
                return;
            }

            muzzleVFXParams.Set(type, parent);
            vfxManager.EmitEffect(muzzleVFXParams);
        }

        private void PlayDust(Vector3 position, Vector3 normal)
        {
            dustVFXParams.Set(position, normal);
            vfxManager.PlayEffect(dustVFXParams);
        }

        private static bool IsNoEffect(string type)
        {
            return string.IsNullOrEmpty(type) || type == VisualEffectType.None;
        }

        private void UpdateShootInput(float value)
        {
            shootInput = value == 1f;
        }

        private void UpdateFire2Input(float value)
        {
            fire2Input = value == 1f;
        }

        /// <summary>
        /// One weapon that can fire: the inventory's on foot, or a vehicle slot with its muzzles.
        /// </summary>
        private class Gun
        {
            public IRangeWeapon Weapon;
            public Transform[] Muzzles;
            public int NextMuzzle;
            public float NextShotTime;
            /// <summary>
            /// Current scatter cone half-angle in degrees.
            /// </summary>
            public float Scatter;
            /// <summary>
            /// Set after a shot of a weapon without a fire rate, until the trigger is let go.
            /// </summary>
            public bool WaitRelease;
        }
    }
}
