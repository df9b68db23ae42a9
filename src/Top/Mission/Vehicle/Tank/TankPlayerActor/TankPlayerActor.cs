using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.Input;
using Brarorix.Top.Common.KeysContrainers;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Common.Stats;
using Brarorix.Top.Global.Preference;
using Brarorix.Top.Global.Sound;
using Brarorix.Top.Global.Stats;
using Brarorix.Top.Global.VFX;
using Brarorix.Top.Mission.Actor;
using Brarorix.Top.Mission.Actor.DefaultActor;
using Brarorix.Top.Mission.Actor.RagdollActor;
using Brarorix.Top.Mission.Camera;
using Brarorix.Top.Mission.Camera.Behaviour;
using Brarorix.Top.Mission.Inventory;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.Police;
using Brarorix.Top.Mission.QuestManager;
using Brarorix.Top.Mission.SpecialVehicle;
using Brarorix.Top.Mission.TankUI;
using Brarorix.Top.Mission.TrafficManager;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using Brarorix.Top.Mission.Vehicle.Car.Helpers;
using Brarorix.Top.Mission.WaterManager;
using UnityEngine;

namespace Brarorix.Top.Mission.Vehicle.Tank.TankPlayerActor
{
    /// <summary>
    /// Scene-wide actor that takes control while the player sits in a tank; one instance is reused
    /// for every ride, so Play resets all per-ride flags. The hull drives like a car within the
    /// TankInfo speed limits (turning in place), either from the stick as is or relative to the
    /// camera when the options ask for it; the turret follows the camera's shoot ray and the main
    /// gun is a vehicle weapon.
    /// </summary>
    [Singleton]
    public class TankPlayerActor : MonoBehaviour, ITankPlayerActor
    {
        #region Life cycle

        /// <summary>
        /// Entry point for boarding; vehicleId must be a tank currently held by the special vehicle
        /// manager, otherwise control falls back to the on-foot actor.
        /// </summary>
        public void Play(int vehicleId)
        {
            currentActorProcessor.ProcessNewActor(this);

            isStopped = false;
            isPlayerDead = false;
            isRagdollDropped = false;
            isDestroyed = false;
            isBraking = false;
            isUnderWater = false;
            inWater = false;
            inputs = new Vector2();

            if (!specialVehicleManager.IsContainsID(vehicleId) || !(specialVehicleManager.GetSpecialVehicleStatus(vehicleId) is TankStatus))
            {
                Stop();
                defaultPlayerActor.Play();
                return;
            }

            // The manager gives the tank up for the ride; RemoveVehicle hands it back on exit.
            status = (TankStatus)specialVehicleManager.RemoveVehicleControl(vehicleId);
            info = status.Info as TankInfo;

            presenterInstance = poolManager.GetFromPool(tankPresenterPrefab.gameObject).GetComponent<IComplexTankPresenter>();
            presenterInstance.Setup(context, info.Model, status.CurrentVehiclePalette, vehicleId);
            // Restores the saved pose and turret aim onto the pooled presenter.
            status.RestoreData(presenterInstance);

            rigidBody = presenterInstance.GetRigidBody();
            rigidBody.mass = info.Mass;
            presenterTransform = presenterInstance.GetRootGameObject().transform;
            cameraManager.SetFollowTarget(presenterTransform, false);
            cameraManager.SetMode(CameraBehaviourNames.ThirdPersonVehicleWithGunCameraName, info.GetName(), false);

            removableInactiveSector = false;
            isCameraRelativeInput = preferenceManager.LoadValue(OptionsKeysContainer.IsTankInputsAboutCameraKey, true);

            // Needs status and info, since it reads their health.
            UpdateStatsValues(new StatsRecalculateEventParametrs());
            statsManager.AddListener<StatsRecalculateEvent>(UpdateStatsValues, EventContextType.Scene);
            SubscribeOnInputs();

            SeatPlayer();

            if (string.IsNullOrEmpty(info.MainGunWeaponName))
            {
                Debug.LogError("TankPlayerActor: tank '" + info.GetName() + "' names no main gun weapon");
            }
            else
            {
                inventoryManager.EquipVehicleWeapon(info.MainGunWeaponName, presenterInstance.GetMainGun().FireTransforms, 0);
            }

            PlayEngineSound();

            tankView.Open();
        }

        /// <summary>
        /// Boarding needs a vehicle id, so this overload only logs an error and does nothing.
        /// </summary>
        public void Play()
        {
            Debug.LogError("Use Play(int vehicleId) on TankPlayerActor");
        }

        public bool IsStopped()
        {
            return isStopped;
        }

        /// <summary>
        /// Per-frame tick: dead-body slide, tracks, engine sound and turret aim, then water checks.
        /// </summary>
        public void ProcessUpdate()
        {
            // After death the body slides out of the seat for dropToRagdollDelay seconds, then the
            // tank is released and the ragdoll actor takes over once.
            if (isPlayerDead)
            {
                deadTime += Time.deltaTime;
                var playerTransform = playerManager.GetCurrentPlayerPresenter().GetTransform();
                playerTransform.position -= playerTransform.right * Time.deltaTime;

                if (deadTime > dropToRagdollDelay && !isRagdollDropped)
                {
                    isRagdollDropped = true;

                    // Detached before the tank goes back to the pool, so the player is not pooled
                    // with it.
                    playerTransform.parent = null;
                    RemoveVehicle();
                    Stop();

                    ragdollPlayerActor.Play();
                    return;
                }
            }

            if (isStopped)
            {
                return;
            }

            // A wreck has no turret, tracks or engine.
            if (!isDestroyed)
            {
                var tracks = presenterInstance.GetTracksVisualisator();
                if (tracks != null)
                {
                    tracks.ProcessUpdate();
                }

                var shootRay = cameraManager.GetShootRay();
                presenterInstance.GetMainGun().SetAimPoint(shootRay.origin + shootRay.direction * aimDistance);

                ProcessEngineSound();
            }

            ProcessWater();
        }

        /// <summary>
        /// Turns the turret and drives on the physics step; a tank in water or a wreck does not
        /// respond to input.
        /// </summary>
        public void ProcessFixedUpdate()
        {
            if (isStopped || isDestroyed)
            {
                return;
            }

            presenterInstance.GetMainGun().RotationProcess(Time.fixedDeltaTime);

            if (!inWater)
            {
                Drive();
            }
        }

        public void ProcessLateUpdate()
        {
        }

        #endregion

        #region IPlayerActor

        public void HandleInteractEvent(IInteractEvent interactEvent)
        {
        }

        /// <summary>
        /// The player's colliders are off while seated, so the tank's own collisions arrive
        /// through CollisionEnter instead.
        /// </summary>
        public void OnPlayerCollisionEnter(int ownerID, int otherID, Collision collision)
        {
        }

        public Vector3 GetPositionForMap()
        {
            return presenterTransform.position;
        }

        public Quaternion GetRotationForMap()
        {
            return presenterTransform.rotation;
        }

        public Vector3 GetNPCTargetOffset()
        {
            // Aim point for NPCs, at the hatch above the seat.
            return Vector3.up * 1.5f;
        }

        public bool IsCarIDPlayer(int ID)
        {
            return IsContainsID(ID);
        }

        public bool IsPlayerCarDrive()
        {
            return true;
        }

        /// <summary>
        /// The main gun fires while the tank is driven and whole.
        /// </summary>
        public bool IsCanShoot()
        {
            return !isStopped && !isDestroyed && !isPlayerDead;
        }

        public bool IsCanRegenStamina()
        {
            return true;
        }

        /// <summary>
        /// Moves the tank with the seated player and stops it; refused for a wreck or once stopped.
        /// </summary>
        public bool TeleportPlayer(Vector3 pos, Quaternion rot)
        {
            if (isStopped || isDestroyed)
            {
                return false;
            }

            presenterInstance.SetPosition(pos);
            presenterInstance.SetRotation(rot);
            rigidBody.velocity = Vector3.zero;
            rigidBody.angularVelocity = Vector3.zero;

            return true;
        }

        #endregion

        #region IPlayerHittable

        /// <summary>
        /// Hits on the driver only play blood and sound for blunt and bullet damage; health loss
        /// is the player manager's.
        /// </summary>
        public void PlayerHit(float damage, DamageType damageType, Vector3 hitPos, Vector3 hitDir)
        {
            if (damageType != DamageType.Blunt && damageType != DamageType.Bullet)
            {
                return;
            }

            hitVFXParams.Set("Hit/Blood");
            hitVFXParams.Set(hitPos, -hitDir);
            vfxManager.PlayEffect(hitVFXParams);

            soundManager.Play(damageType == DamageType.Blunt ? "Hit/Melee/Body" : "Hit/Bullet/Body", hitPos);
        }

        /// <summary>
        /// The blast pushes the tank with the driver in it.
        /// </summary>
        public void PlayerExplode(Vector3 explosionDirection, DamageType damageType, float force, ForceMode applyForceMode)
        {
            if (isStopped || isDestroyed)
            {
                return;
            }

            rigidBody.AddForce(explosionDirection * force, applyForceMode);
        }

        /// <summary>
        /// Starts the timer read in ProcessUpdate that leads to the ragdoll drop; the tank rolls
        /// out without input from then on.
        /// </summary>
        public void PlayerDie()
        {
            inputs = Vector2.zero;
            isPlayerDead = true;
            isRagdollDropped = false;
            deadTime = 0f;
        }

        public void PlayerResurrect()
        {
        }

        #endregion

        #region IIKReactable

        /// <summary>
        /// Holds hands and feet on the driver hatch's IK targets, with knees and elbows bent
        /// towards their hints.
        /// </summary>
        public void ProcessPlayerAnimatorIK(int layerIndex)
        {
            if (isStopped || isDestroyed)
            {
                return;
            }

            var doors = presenterInstance.GetVehicleDoors();
            var animator = playerManager.GetCurrentPlayerPresenter().GetAnimator();
            if (doors == null || doors.Length <= (int)SitPosition.Driver || animator == null)
            {
                return;
            }

            var targets = doors[(int)SitPosition.Driver].HumanoidIKFollowTargets;
            if (targets == null)
            {
                return;
            }

            SetIKGoal(animator, AvatarIKGoal.LeftHand, targets.LeftHand);
            SetIKGoal(animator, AvatarIKGoal.RightHand, targets.RightHand);
            SetIKGoal(animator, AvatarIKGoal.LeftFoot, targets.LeftFoot);
            SetIKGoal(animator, AvatarIKGoal.RightFoot, targets.RightFoot);
            SetIKHint(animator, AvatarIKHint.LeftKnee, targets.LeftKnee);
            SetIKHint(animator, AvatarIKHint.RightKnee, targets.RightKnee);
            SetIKHint(animator, AvatarIKHint.LeftElbow, targets.LeftElbow);
            SetIKHint(animator, AvatarIKHint.RightElbow, targets.RightElbow);
        }

        #endregion

        #region IHitReceiverManager

        /// <summary>
        /// Claims only the driven tank's id, and none once stopped.
        /// </summary>
        public bool IsContainsID(int id)
        {
            return !isStopped && status != null && status.VehicleID == id;
        }

        /// <summary>
        /// Damage to the tank itself; bullets leave sparks on the armour.
        /// </summary>
        public void Hit(int ownerID, int otherID, float damage, DamageType damageType, Vector3 hitPos, Vector3 hitDir)
        {
            if (!IsContainsID(ownerID) || isDestroyed)
            {
                return;
            }

            if (damageType == DamageType.Bullet)
            {
                hitVFXParams.Set("Hit/Sparks");
                hitVFXParams.Set(hitPos, -hitDir);
                vfxManager.PlayEffect(hitVFXParams);
            }

            DamageTank(damage);
        }

        public bool IsHitTargetLivelyAndNotDead(int targetID, Vector3 hitPos, Vector3 hitDir)
        {
            return IsContainsID(targetID) && !status.IsDead;
        }

        #endregion

        #region ICollisionEnterManager

        /// <summary>
        /// Crash handling: effects, impact damage along the averaged contact normal, wreck on zero
        /// health, and a crime for ramming police.
        /// </summary>
        public void CollisionEnter(int ownerID, int otherID, Collision collision)
        {
            // Empty contact arrays are rejected because HandleCollideEffects reads contacts[0].
            if (!IsContainsID(ownerID) || isDestroyed || collision.contacts.Length == 0)
            {
                return;
            }

            HandleCollideEffects(otherID, collision);

            var normalSum = Vector3.zero;
            for (var i = 0; i < collision.contacts.Length; i++)
            {
                normalSum += collision.contacts[i].normal;
            }

            var normalVelocity = Vector3.Dot(collision.relativeVelocity, normalSum.normalized);
            if (normalVelocity > MinSpeedForCollisionDestruction)
            {
                DamageTank(normalVelocity * DamagePerSpeed);
                if (isDestroyed)
                {
                    return;
                }
            }

            // A crime is reported at most once every 2 seconds, however many police contacts
            // happen in between.
            if (Time.time - lastCollisionTime > CollisionCooldown && carTrafficManager.IsIDPoliceman(otherID))
            {
                policeManager.PlayerCreateCriminal(Criminal.KnockCarOnCar, otherID, playerManager.GetPlayerPosition());
                lastCollisionTime = Time.time;
            }
        }

        #endregion

        #region IPlayerActorWithVehicle

        public bool IsVehicleInited()
        {
            return info != null;
        }

        public bool IsVehicleAlive()
        {
            return status != null && !status.IsDead;
        }

        public float GetVehicleHP()
        {
            return status.CurrentHealth;
        }

        public float GetVehicleMaxHP()
        {
            return info.DefaultHealth;
        }

        /// <summary>
        /// Repairs the base health value, clamped to 0..DefaultHealth, and rescales the
        /// stat-boosted health from it.
        /// </summary>
        public void RepairVehicle(float amount)
        {
            status.CurrentHealth = Mathf.Clamp(status.CurrentHealth + amount, 0f, info.DefaultHealth);
            currentVehicleHP = maxHP * status.CurrentHealth / info.DefaultHealth;
        }

        /// <summary>
        /// Marks the driven tank, so the special vehicle manager that takes it back knows whether
        /// it may remove it outside the active sectors.
        /// </summary>
        public void SetCarRemovableInactiveSector(int idCar, bool removableInactiveSector)
        {
            if (status != null && status.VehicleID == idCar)
            {
                this.removableInactiveSector = removableInactiveSector;
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Seats the player as the helicopter does: moved only by the tank's transform, with no
        /// agent, root motion, physics or colliders of its own.
        /// </summary>
        private void SeatPlayer()
        {
            var playerPresenter = playerManager.GetCurrentPlayerPresenter();
            playerPresenter.ShowWeapon(false);
            playerPresenter.SetAnimatorController(info.InTankPlayerAnimator);
            playerPresenter.GetNavMeshAgent().enabled = false;
            playerPresenter.GetAnimator().applyRootMotion = false;
            playerPresenter.GetRigidbody().isKinematic = true;
            playerPresenter.ToggleHatAccessory(false);

            playerColliders.Clear();
            playerPresenter.GetPlayerColliders(ref playerColliders);
            for (int i = 0; i < playerColliders.Count; i++)
            {
                playerColliders[i].enabled = false;
            }

            var playerTransform = playerPresenter.GetTransform();
            playerTransform.SetParent(presenterTransform, false);
            var sitTransform = presenterInstance.GetSitPosition((int)SitPosition.Driver);
            playerTransform.position = sitTransform.position;
            playerTransform.rotation = sitTransform.rotation;
        }

        /// <summary>
        /// Puts the player on foot beside the driver hatch, with the colliders switched off while
        /// seated back on.
        /// </summary>
        private void UnseatPlayer()
        {
            var playerPresenter = playerManager.GetCurrentPlayerPresenter();
            var playerTransform = playerPresenter.GetTransform();
            playerTransform.parent = null;

            var openTransform = presenterInstance.GetOpenPosition((int)SitPosition.Driver);
            var forward = openTransform.forward;
            forward.y = 0f;
            playerTransform.position = openTransform.position;
            if (forward != Vector3.zero)
            {
                playerTransform.rotation = Quaternion.LookRotation(forward, Vector3.up);
            }

            for (int i = 0; i < playerColliders.Count; i++)
            {
                playerColliders[i].enabled = true;
            }

            playerColliders.Clear();
        }

        /// <summary>
        /// Arcade drive on the rigidbody, as the car's: throttle speeds the tank up to its speed
        /// limit, opposite input while rolling brakes, no input rolls out. The hull turns in place
        /// at rotationSpeed; with camera-relative input the stick gives a world direction, the hull
        /// turns towards it (or backs up towards it when it lies behind) and the throttle follows
        /// how well the hull faces it.
        /// </summary>
        private void Drive()
        {
            var deltaTime = Time.fixedDeltaTime;
            var velocity = rigidBody.velocity;
            var forward = presenterTransform.forward;
            forward.y = 0f;
            forward.Normalize();

            float throttle;
            float turnAngle;
            if (isCameraRelativeInput)
            {
                var cameraForward = cameraManager.GetGameCameraForward();
                cameraForward.y = 0f;
                cameraForward.Normalize();
                var cameraRight = Vector3.Cross(Vector3.up, cameraForward);
                var desired = cameraForward * inputs.y + cameraRight * inputs.x;
                var magnitude = Mathf.Clamp01(desired.magnitude);

                if (magnitude > InputThreshold)
                {
                    desired.Normalize();
                    var facing = Vector3.Dot(forward, desired);
                    var heading = facing >= 0f ? desired : -desired;
                    var angle = Vector3.SignedAngle(forward, heading, Vector3.up);
                    turnAngle = Mathf.Clamp(angle, -rotationSpeed * deltaTime, rotationSpeed * deltaTime);
                    throttle = magnitude * facing;
                }
                else
                {
                    turnAngle = 0f;
                    throttle = 0f;
                }
            }
            else
            {
                turnAngle = inputs.x * rotationSpeed * deltaTime;
                throttle = inputs.y;
            }

            var speed = Vector3.Dot(velocity, forward);
            var braking = throttle * speed < 0f && Mathf.Abs(speed) > MinMoveSpeed;

            if (braking)
            {
                speed = Mathf.MoveTowards(speed, 0f, decelerationRate * deltaTime);
            }
            else if (throttle > 0f)
            {
                speed = Mathf.MoveTowards(speed, throttle * maxSpeed, acceleration * deltaTime);
            }
            else if (throttle < 0f)
            {
                speed = Mathf.MoveTowards(speed, throttle * maxSpeed * ReverseSpeedRate, acceleration * deltaTime);
            }
            else
            {
                speed = Mathf.MoveTowards(speed, 0f, decelerationRate * RollOutRate * deltaTime);
            }

            var turn = Quaternion.AngleAxis(turnAngle, Vector3.up);
            rigidBody.MoveRotation(turn * rigidBody.rotation);

            var planarVelocity = turn * forward * speed;
            rigidBody.velocity = new Vector3(planarVelocity.x, velocity.y, planarVelocity.z);
            currentSpeed = speed;

            if (braking != isBraking)
            {
                isBraking = braking;
                if (braking)
                {
                    soundManager.Play(info.BrakeSound, presenterTransform);
                }
            }
        }

        /// <summary>
        /// Rebuilds maxHP from the health stat while keeping the health fraction. The speed stat
        /// raises the limit from MinSpeedLimit up to at most MaxSpeedLimit (km/h).
        /// </summary>
        private void UpdateStatsValues(StatsRecalculateEventParametrs statsEvent)
        {
            float previousHPRate = status.CurrentHealth / info.DefaultHealth;
            maxHP = info.DefaultHealth + statsManager.GetStatValue(StatTypes.CarHealth);
            currentVehicleHP = maxHP * previousHPRate;

            var speedLimit = Mathf.Min(info.MinSpeedLimit * (1f + statsManager.GetStatValue(StatTypes.CarSpeed)), info.MaxSpeedLimit);
            maxSpeed = speedLimit * KmhToMs;
            acceleration = accelerationRate * (1f + statsManager.GetStatValue(StatTypes.CarAcceleration));
        }

        /// <summary>
        /// Takes damage from the stat-boosted health and scales it back into status.CurrentHealth;
        /// at zero the tank becomes a wreck with the player in it.
        /// </summary>
        private void DamageTank(float damage)
        {
            currentVehicleHP -= damage;
            status.CurrentHealth = info.DefaultHealth * currentVehicleHP / maxHP;

            if (currentVehicleHP > 0f || status.IsDead)
            {
                return;
            }

            // Detach the player, store the pose, return the tank to the pool, then spawn a wreck at
            // the saved pose and reattach the player to it before killing them.
            var playerTransform = playerManager.GetCurrentPlayerPresenter().GetTransform();
            playerTransform.parent = null;
            StopEngineSound();
            status.SaveData(presenterInstance);
            poolManager.ReturnToPool(presenterInstance.GetRootGameObject());
            presenterInstance = null;
            // Set before CallDie so later frames skip the tank's effects and the pool return in
            // RemoveVehicle.
            isDestroyed = true;

            presenterTransform = destroyedVehiclesManager.DestroyVehicle(status);
            cameraManager.SetFollowTarget(presenterTransform, false);
            playerTransform.parent = presenterTransform;
            playerManager.CallDie();
        }

        /// <summary>
        /// Sparks and crash sounds, throttled per other object so one contact does not replay
        /// effects every physics step within 1 second.
        /// </summary>
        private void HandleCollideEffects(int otherID, Collision collision)
        {
            var contactPoint = collision.contacts[0];
            var collisionNormalVelocity = Vector3.Dot(collision.relativeVelocity, contactPoint.normal);
            var currentTime = Time.time;

            if (currentTime - lastCollideTime > CollideTimeThreshold)
            {
                collisionFilter.Clear();
            }
            else if (collisionFilter.TryGetValue(otherID, out var lastOtherTime))
            {
                if (currentTime - lastOtherTime < CollideTimeThreshold)
                {
                    return;
                }
                collisionFilter.Remove(otherID);
            }

            if (collisionNormalVelocity < MinSpeedForLightCrashSound)
            {
                return;
            }

            var cross = Vector3.Cross(Vector3.Cross(contactPoint.normal, collision.relativeVelocity), contactPoint.normal).normalized;
            directedSparksVFXParams.Set(contactPoint.point, cross + collision.relativeVelocity);
            vfxManager.PlayEffect(directedSparksVFXParams);

            soundManager.Play(collisionNormalVelocity < MinSpeedForHardCrashSound ? "Hit/Car/Light" : "Hit/Car/Hard", contactPoint.point);
            collisionFilter.Add(otherID, currentTime);
            lastCollideTime = currentTime;
        }

        /// <summary>
        /// Leaves driving mode: drops input, stats listener and weapon; callers hand the tank (with
        /// its engine sound) and the player on themselves.
        /// </summary>
        private void Stop()
        {
            UnsubscribeOnInputs();
            statsManager.RemoveListener<StatsRecalculateEvent>(UpdateStatsValues, EventContextType.Scene);
            waterManager.ToggleUnderwaterEffect(false);

            isStopped = true;
            info = null;
            collisionFilter.Clear();
            inventoryManager.UnequipVehicleWeapon();

            var playerPresenter = playerManager.GetCurrentPlayerPresenter();
            playerPresenter.ShowWeapon(true);
            playerPresenter.ToggleHatAccessory(true);
        }

        /// <summary>
        /// Returns a living tank to the special vehicle manager with its pose and turret; a wreck
        /// is not handed back, but status is cleared in both cases.
        /// </summary>
        private void RemoveVehicle()
        {
            if (!isDestroyed && status != null)
            {
                StopEngineSound();
                status.SaveData(presenterInstance);
                poolManager.ReturnToPool(presenterInstance.GetRootGameObject());
                specialVehicleManager.AddVehicleControl(status);
                specialVehicleManager.SetCarRemovableInactiveSector(status.VehicleID, removableInactiveSector);
            }

            presenterInstance = null;
            status = null;
        }

        /// <summary>
        /// Two checks: a point waterOffset above the player stops the tank, while the player
        /// position itself drives the underwater effect, camera and drowning damage.
        /// </summary>
        private void ProcessWater()
        {
            var waterInteractionType = waterManager.GetWaterInteractionType(playerManager.GetCurrentPlayerPresenter().GetTransform().position + waterOffset * Vector3.up);
            inWater = waterInteractionType != WaterInteractionType.None;

            waterInteractionType = waterManager.GetWaterInteractionType(playerManager.GetPlayerPosition());
            var underWater = waterInteractionType == WaterInteractionType.Swiming || waterInteractionType == WaterInteractionType.Underwater;
            if (underWater != isUnderWater)
            {
                isUnderWater = underWater;
                waterManager.ToggleUnderwaterEffect(underWater);
                cameraManager.SetMode(underWater ? CameraBehaviourNames.CarInWaterCameraName : CameraBehaviourNames.ThirdPersonVehicleWithGunCameraName, info.GetName(), false);
            }

            if (underWater)
            {
                playerManager.Hit(playerManager.GetPlayerID(), -1, underWaterDPS * Time.deltaTime, DamageType.Water, Vector3.zero, Vector3.zero);
            }
        }

        private static void SetIKGoal(Animator animator, AvatarIKGoal goal, Transform target)
        {
            if (target == null)
            {
                return;
            }

            animator.SetIKPositionWeight(goal, 1f);
            animator.SetIKPosition(goal, target.position);
            animator.SetIKRotationWeight(goal, 1f);
            animator.SetIKRotation(goal, target.rotation);
        }

        private static void SetIKHint(Animator animator, AvatarIKHint hint, Transform target)
        {
            if (target == null)
            {
                return;
            }

            animator.SetIKHintPositionWeight(hint, 1f);
            animator.SetIKHintPosition(hint, target.position);
        }

        #endregion

        #region Engine sound

        /// <summary>
        /// Starts the first gear's sound; a tank without gear sounds is silent.
        /// </summary>
        private void PlayEngineSound()
        {
            currentSpeed = 0f;
            currentGear = 0;
            var gears = info.EngineGearSounds;
            if (gears == null || gears.Length == 0)
            {
                return;
            }

            status.EngineSoundID = soundManager.Play(gears[0], presenterTransform, 1f);
        }

        /// <summary>
        /// The speed range up to the limit is split evenly between the gear sounds; a gear change
        /// crossfades to that gear's sound.
        /// </summary>
        private void ProcessEngineSound()
        {
            var gears = info.EngineGearSounds;
            if (gears == null || gears.Length == 0)
            {
                return;
            }

            var speedRate = maxSpeed > 0f ? Mathf.Clamp01(Mathf.Abs(currentSpeed) / maxSpeed) * gears.Length : 0f;
            var gearIndex = Mathf.Min((int)speedRate, gears.Length - 1);
            if (gearIndex != currentGear)
            {
                currentGear = gearIndex;
                status.EngineSoundID = soundManager.CrossfadeTo(status.EngineSoundID, gears[gearIndex], GearCrossfadeTime);
            }
        }

        private void StopEngineSound()
        {
            soundManager.Stop(status.EngineSoundID);
            status.EngineSoundID = -1;
        }

        #endregion

        #region Input

        private void SubscribeOnInputs()
        {
            inputManager.SubscribeToInputEvent(InputType.HorizontalMove, UpdateXInput);
            inputManager.SubscribeToInputEvent(InputType.VerticalMove, UpdateZInput);
            inputManager.SubscribeToInputEvent(InputType.Interact, ProcessInteractInput, false);
        }

        private void UnsubscribeOnInputs()
        {
            inputManager.UnsubscribeFromInputEvent(InputType.HorizontalMove, UpdateXInput);
            inputManager.UnsubscribeFromInputEvent(InputType.VerticalMove, UpdateZInput);
            inputManager.UnsubscribeFromInputEvent(InputType.Interact, ProcessInteractInput);
        }

        private void UpdateXInput(float value)
        {
            inputs.x = isPlayerDead ? 0f : value;
        }

        private void UpdateZInput(float value)
        {
            inputs.y = isPlayerDead ? 0f : value;
        }

        /// <summary>
        /// Exit fires only on a full press value of 1, and not from a wreck or a dead driver: the
        /// player gets out at the driver hatch and the tank goes back to the manager as it is.
        /// </summary>
        private void ProcessInteractInput(float value)
        {
            if (value != 1f || isStopped || isDestroyed || isPlayerDead)
            {
                return;
            }

            UnseatPlayer();
            var exitPosition = playerManager.GetCurrentPlayerPresenter().GetTransform().position;
            RemoveVehicle();
            Stop();

            questManager.PlayerGetOutVehicleAction(exitPosition);
            defaultPlayerActor.Play();
        }

        #endregion

        #region Constants

        private const float MinSpeedForLightCrashSound = 3f;
        private const float MinSpeedForHardCrashSound = 10f;
        private const float CollideTimeThreshold = 1f;

        private const float MinSpeedForCollisionDestruction = 2f;
        private const float CollisionCooldown = 2f;
        private const int DamagePerSpeed = 5;

        private const float KmhToMs = 1f / 3.6f;
        /// <summary>
        /// Reverse is limited to this share of the forward speed limit.
        /// </summary>
        private const float ReverseSpeedRate = 0.3f;
        /// <summary>
        /// Without input the tank slows at this share of its braking rate.
        /// </summary>
        private const float RollOutRate = 0.3f;
        /// <summary>
        /// Below this speed (m/s) opposite input reverses instead of braking.
        /// </summary>
        private const float MinMoveSpeed = 0.5f;
        /// <summary>
        /// Camera-relative stick input below this length counts as none.
        /// </summary>
        private const float InputThreshold = 0.1f;
        private const float GearCrossfadeTime = 0.2f;

        private const float waterOffset = 0.3f;

        #endregion

        #region Serialized field

        [SerializeField] private ComplexTankPresenter tankPresenterPrefab;
        [SerializeField] private float dropToRagdollDelay = 1f;
        [SerializeField] private float underWaterDPS = 5f;
        /// <summary>
        /// Speed gained per second (m/s²) before the acceleration stat.
        /// </summary>
        [SerializeField] private float accelerationRate = 4f;
        /// <summary>
        /// Speed lost per second (m/s²) while braking.
        /// </summary>
        [SerializeField] private float decelerationRate = 8f;
        /// <summary>
        /// Hull turn rate in degrees per second.
        /// </summary>
        [SerializeField] private float rotationSpeed = 45f;
        /// <summary>
        /// Distance along the shoot ray of the point the turret aims at.
        /// </summary>
        [SerializeField] private float aimDistance = 100f;

        #endregion

        #region Inject

        [Inject] private InjectroContext context;
        [Inject] private ITankView tankView;
        [Inject] private IVFXManager vfxManager;
        [Inject] private ISoundManager soundManager;
        [Inject] private IInputManager inputManager;
        [Inject] private ICameraManager cameraManager;
        [Inject] private IPoolManager poolManager;
        [Inject] private IPlayerManager playerManager;
        [Inject] private IPreferenceManager preferenceManager;
        [Inject] private ISpecialVehicleManager specialVehicleManager;
        [Inject] private ICurrentActorProcessor currentActorProcessor;
        [Inject] private IRagdollPlayerActor ragdollPlayerActor;
        [Inject] private IDefaultPlayerActor defaultPlayerActor;
        [Inject] private IDestroyedVehiclesManager destroyedVehiclesManager;
        [Inject] private IWaterManager waterManager;
        [Inject] private IStatsManager statsManager;
        [Inject] private ITrafficManager carTrafficManager;
        [Inject] private IPoliceManager policeManager;
        [Inject] private IInventoryManager inventoryManager;
        [Inject] private IQuestManager questManager;

        #endregion

        private readonly SimpleDirectedVFXParameters hitVFXParams = new SimpleDirectedVFXParameters();
        private readonly SimpleDirectedVFXParameters directedSparksVFXParams = new SimpleDirectedVFXParameters("Hit/DirectedSparks");

        private readonly Dictionary<int, float> collisionFilter = new Dictionary<int, float>();

        private List<Collider> playerColliders = new List<Collider>();

        private bool isStopped = true;

        private float deadTime;
        private bool isPlayerDead;
        private bool isDestroyed;
        private bool isRagdollDropped;
        private bool inWater;
        private bool isUnderWater;
        private bool isBraking;
        private bool isCameraRelativeInput;
        private bool removableInactiveSector;

        private float currentVehicleHP;
        private float maxHP;
        private float maxSpeed;
        private float acceleration;
        private float currentSpeed;

        private int currentGear;

        private float lastCollideTime;
        private float lastCollisionTime;

        /// <summary>
        /// x is steering and y is throttle, both -1..1.
        /// </summary>
        private Vector2 inputs;

        private TankStatus status;
        private TankInfo info;

        private IComplexTankPresenter presenterInstance;
        private Transform presenterTransform;
        private Rigidbody rigidBody;
    }
}
