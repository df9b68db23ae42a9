using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.Input;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Common.Stats;
using Brarorix.Top.Global.Sound;
using Brarorix.Top.Global.Stats;
using Brarorix.Top.Global.VFX;
using Brarorix.Top.Mission.Actor;
using Brarorix.Top.Mission.Actor.RagdollActor;
using Brarorix.Top.Mission.Camera;
using Brarorix.Top.Mission.Camera.Behaviour;
using Brarorix.Top.Mission.CarUI;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.Police;
using Brarorix.Top.Mission.QuestManager;
using Brarorix.Top.Mission.SmartCars;
using Brarorix.Top.Mission.TrafficManager;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using Brarorix.Top.Mission.Vehicle.Car.GetOutFromCarPlayerActor;
using Brarorix.Top.Mission.Vehicle.Car.Helpers;
using Brarorix.Top.Mission.WaterManager;
using UnityEngine;

namespace Brarorix.Top.Mission.Vehicle.Car.Actor.CarPlayerActor
{
    /// <summary>
    /// Scene-wide actor that takes control while the player drives a car. The player is already
    /// seated by the go-to-car actor; this one drives the given presenter, takes hits and crashes
    /// for it, and hands the car to the get-out actor on Interact. One instance is reused for every
    /// ride, so Play resets all per-ride flags.
    /// </summary>
    [Singleton]
    public class CarPlayerActor : MonoBehaviour, ICarPlayerActor
    {
        #region Life cycle

        /// <summary>
        /// Starts driving: the presenter is used where it stands, so the caller places it (and
        /// calls Setup) before.
        /// </summary>
        public void Play(CarStatus status, IComplexCarPresenter presenter)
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

            this.status = status;
            info = status.Info as CarInfo;
            presenterInstance = presenter;
            presenterTransform = presenter.GetRootGameObject().transform;
            rigidBody = presenter.GetRigidBody();

            cameraManager.SetFollowTarget(presenterTransform, false);
            cameraManager.SetMode(CameraBehaviourNames.ThirdPersonCarCameraName, info.GetName(), false);

            var playerPresenter = playerManager.GetCurrentPlayerPresenter();
            playerPresenter.ShowWeapon(false);
            playerPresenter.SetAnimatorController(info.InCarPlayerAnimator);

            // Needs status and info, since it reads their health.
            UpdateStatsValues(new StatsRecalculateEventParametrs());
            statsManager.AddListener<StatsRecalculateEvent>(UpdateStatsValues, EventContextType.Scene);
            SubscribeOnInputs();
            PlayEngineSound();

            carView.Open();
            // Told once the player drives, so a quest's next step finds the car driven.
            questManager.PlayerGetInVehicleAction(status.VehicleID, info.GetName());
        }

        /// <summary>
        /// Driving needs a car, so this overload only logs an error and does nothing.
        /// </summary>
        public void Play()
        {
            Debug.LogError("Use Play(CarStatus status, IComplexCarPresenter presenter) on CarPlayerActor");
        }

        public bool IsStopped()
        {
            return isStopped;
        }

        /// <summary>
        /// Per-frame tick: dead-body slide, damage smoke and engine sound, then water checks.
        /// </summary>
        public void ProcessUpdate()
        {
            // After death the body slides out of the seat for dropToRagdollDelay seconds, then the
            // car is released and the ragdoll actor takes over once.
            if (isPlayerDead)
            {
                deadTime += Time.deltaTime;
                var playerTransform = playerManager.GetCurrentPlayerPresenter().GetTransform();
                playerTransform.position -= playerTransform.right * Time.deltaTime;

                if (deadTime > dropToRagdollDelay && !isRagdollDropped)
                {
                    isRagdollDropped = true;

                    // Detached before the car goes back to the pool, so the player is not pooled
                    // with it.
                    playerTransform.parent = null;
                    Stop();
                    RemoveVehicle();

                    ragdollPlayerActor.Play();
                    return;
                }
            }

            if (isStopped)
            {
                return;
            }

            // A wreck has no model, lights or engine.
            if (!isDestroyed)
            {
                VehicleUtils.ProcessDamageEffect(status, damageVFXParams, vfxManager, presenterInstance.GetModelHelper().DamageParticlePoint);
                ProcessEngineSound();
            }

            ProcessWater();
        }

        /// <summary>
        /// Drives on the physics step; a car in water or a wreck does not respond to input.
        /// </summary>
        public void ProcessFixedUpdate()
        {
            if (isStopped || isDestroyed || inWater)
            {
                return;
            }

            Drive();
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
        /// The player's colliders are off while seated, so the car's own collisions arrive through
        /// CollisionEnter instead.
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
            // Aim point for NPCs, at the seated driver's chest.
            return Vector3.up;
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
        /// A car carries no weapons and the driver's hands are on the wheel.
        /// </summary>
        public bool IsCanShoot()
        {
            return false;
        }

        public bool IsCanRegenStamina()
        {
            return true;
        }

        /// <summary>
        /// Moves the car with the seated player and stops it; refused for a wreck or once stopped.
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
        /// The blast pushes the car with the driver in it.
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
        /// Starts the timer read in ProcessUpdate that leads to the ragdoll drop; the car rolls out
        /// without input from then on.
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
        /// Holds hands and feet on the driver door's IK targets (wheel and pedals), with knees and
        /// elbows bent towards their hints.
        /// </summary>
        public void ProcessPlayerAnimatorIK(int layerIndex)
        {
            if (isStopped || isDestroyed)
            {
                return;
            }

            var targets = presenterInstance.GetVehicleDoors()[(int)SitPosition.Driver].HumanoidIKFollowTargets;
            var animator = playerManager.GetCurrentPlayerPresenter().GetAnimator();
            if (targets == null || animator == null)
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
        /// Claims only the driven car's id, and none once stopped.
        /// </summary>
        public bool IsContainsID(int id)
        {
            return !isStopped && status != null && status.VehicleID == id;
        }

        /// <summary>
        /// Damage to the car; a car open to fire (DamagePlayerByProbability) passes some bullets on
        /// to the driver instead.
        /// </summary>
        public void Hit(int ownerID, int otherID, float damage, DamageType damageType, Vector3 hitPos, Vector3 hitDir)
        {
            if (!IsContainsID(ownerID) || isDestroyed)
            {
                return;
            }

            if (info.DamagePlayerByProbability && damageType == DamageType.Bullet && Random.value < DriverHitProbability)
            {
                playerManager.Hit(playerManager.GetPlayerID(), otherID, damage, damageType, hitPos, hitDir);
                return;
            }

            if (damageType == DamageType.Bullet)
            {
                hitVFXParams.Set("Hit/Sparks");
                hitVFXParams.Set(hitPos, -hitDir);
                vfxManager.PlayEffect(hitVFXParams);
            }

            DamageCar(damage);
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

            // For example a closing speed of 6 along the averaged normal deals 6 × 5 = 30 damage.
            var normalVelocity = Vector3.Dot(collision.relativeVelocity, normalSum.normalized);
            if (normalVelocity > MinSpeedForCollisionDestruction)
            {
                DamageCar(normalVelocity * DamagePerSpeed);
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
            questManager.PlayerCarChangeHPAction(status.CurrentHealth, info.DefaultHealth);
        }

        /// <summary>
        /// Marks the driven car, so the manager that takes it back knows whether it may remove it
        /// outside the active sectors.
        /// </summary>
        public void SetCarRemovableInactiveSector(int idCar, bool removableInactiveSector)
        {
            if (status != null && status.VehicleID == idCar)
            {
                status.RemovableInactiveSector = removableInactiveSector;
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Arcade drive on the rigidbody: throttle speeds the car up to the speed limit, reverse
        /// input while rolling forward (or throttle while rolling back) brakes with the back lights
        /// on, no input rolls out, and steering turns the car in proportion to its speed.
        /// </summary>
        private void Drive()
        {
            var deltaTime = Time.fixedDeltaTime;
            var velocity = rigidBody.velocity;
            var forward = presenterTransform.forward;
            forward.y = 0f;
            forward.Normalize();

            var speed = Vector3.Dot(velocity, forward);
            var braking = inputs.y * speed < 0f && Mathf.Abs(speed) > MinMoveSpeed;

            if (braking)
            {
                speed = Mathf.MoveTowards(speed, 0f, info.decelerationRate * deltaTime);
            }
            else if (inputs.y > 0f)
            {
                speed = Mathf.MoveTowards(speed, inputs.y * maxSpeed, acceleration * deltaTime);
            }
            else if (inputs.y < 0f)
            {
                speed = Mathf.MoveTowards(speed, inputs.y * maxSpeed * ReverseSpeedRate, acceleration * deltaTime);
            }
            else
            {
                speed = Mathf.MoveTowards(speed, 0f, info.decelerationRate * RollOutRate * deltaTime);
            }

            // Degrees per second grow with speed and change sign in reverse, like a real car.
            var turn = Quaternion.AngleAxis(inputs.x * info.rotationSpeed * speed * deltaTime, Vector3.up);
            rigidBody.MoveRotation(turn * rigidBody.rotation);

            var planarVelocity = turn * forward * speed;
            rigidBody.velocity = new Vector3(planarVelocity.x, velocity.y, planarVelocity.z);
            currentSpeed = speed;

            if (braking != isBraking)
            {
                isBraking = braking;
                presenterInstance.SetActiveBackLights(braking);
                if (braking)
                {
                    soundManager.Play(info.BrakeSound, presenterTransform);
                }
            }
        }

        /// <summary>
        /// Rebuilds maxHP from the health stat while keeping the health fraction, for example
        /// DefaultHealth 100, stat 50 and CurrentHealth 80 give maxHP 150 and current 120. The
        /// speed stat raises the limit from MinSpeedLimit up to at most MaxSpeedLimit (km/h).
        /// </summary>
        private void UpdateStatsValues(StatsRecalculateEventParametrs statsEvent)
        {
            float previousHPRate = status.CurrentHealth / info.DefaultHealth;
            maxHP = info.DefaultHealth + statsManager.GetStatValue(StatTypes.CarHealth);
            currentVehicleHP = maxHP * previousHPRate;

            var speedLimit = Mathf.Min(info.MinSpeedLimit * (1f + statsManager.GetStatValue(StatTypes.CarSpeed)), info.MaxSpeedLimit);
            maxSpeed = speedLimit * KmhToMs;
            acceleration = info.accelerationRate * (1f + statsManager.GetStatValue(StatTypes.CarAcceleration));
        }

        /// <summary>
        /// Takes damage from the stat-boosted health and scales it back into status.CurrentHealth;
        /// at zero the car becomes a wreck with the player in it.
        /// </summary>
        private void DamageCar(float damage)
        {
            currentVehicleHP -= damage;
            status.CurrentHealth = info.DefaultHealth * currentVehicleHP / maxHP;
            questManager.PlayerCarChangeHPAction(status.CurrentHealth, info.DefaultHealth);

            if (currentVehicleHP > 0f || status.IsDead)
            {
                return;
            }

            // Detach the player, store the pose, return the car to the pool, then spawn a wreck at
            // the saved pose and reattach the player to it before killing them.
            var playerTransform = playerManager.GetCurrentPlayerPresenter().GetTransform();
            playerTransform.parent = null;
            StopCarEffects();
            status.SaveData(presenterInstance);
            poolManager.ReturnToPool(presenterInstance.GetRootGameObject());
            presenterInstance = null;
            // Set before CallDie so later frames skip the car's effects and the pool return in
            // RemoveVehicle.
            isDestroyed = true;

            presenterTransform = destroyedVehiclesManager.DestroyVehicle(status);
            questManager.VehicleWasDestroy(status.VehicleID);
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

            // After a quiet second every remembered entry is stale, so the filter is cleared.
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

            // Projects relative velocity onto the contact plane so the sparks spray along the
            // surface.
            var cross = Vector3.Cross(Vector3.Cross(contactPoint.normal, collision.relativeVelocity), contactPoint.normal).normalized;
            directedSparksVFXParams.Set(contactPoint.point, cross + collision.relativeVelocity);
            vfxManager.PlayEffect(directedSparksVFXParams);

            soundManager.Play(collisionNormalVelocity < MinSpeedForHardCrashSound ? "Hit/Car/Light" : "Hit/Car/Hard", contactPoint.point);
            collisionFilter.Add(otherID, currentTime);
            lastCollideTime = currentTime;
        }

        /// <summary>
        /// Leaves driving mode: drops input, stats listener, sounds, smoke and lights; callers
        /// hand the car and the player on themselves.
        /// </summary>
        private void Stop()
        {
            UnsubscribeOnInputs();
            statsManager.RemoveListener<StatsRecalculateEvent>(UpdateStatsValues, EventContextType.Scene);
            waterManager.ToggleUnderwaterEffect(false);

            if (!isDestroyed)
            {
                StopCarEffects();
                presenterInstance.SetActiveBackLights(false);
            }

            isStopped = true;
            info = null;
            collisionFilter.Clear();
            playerManager.GetCurrentPlayerPresenter().ShowWeapon(true);
        }

        private void StopCarEffects()
        {
            if (damageVFXParams.Type != NoneEffect)
            {
                vfxManager.StopEffect(damageVFXParams);
                damageVFXParams.Set(NoneEffect, presenterTransform);
            }

            soundManager.Stop(status.engineSoundID);
            status.engineSoundID = -1;
        }

        /// <summary>
        /// Returns a living car to the smart car manager with its pose; a wreck is not handed back,
        /// but status is cleared in both cases.
        /// </summary>
        private void RemoveVehicle()
        {
            if (!isDestroyed)
            {
                status.SaveData(presenterInstance);
                poolManager.ReturnToPool(presenterInstance.GetRootGameObject());
                smartCarManager.AddVehicleControl(status);
            }

            presenterInstance = null;
            status = null;
        }

        /// <summary>
        /// Two checks: a point waterOffset above the player stops the car, while the player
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
                cameraManager.SetMode(underWater ? CameraBehaviourNames.CarInWaterCameraName : CameraBehaviourNames.ThirdPersonCarCameraName, info.GetName(), false);
            }

            if (underWater)
            {
                // Damage per second times frame time, for example 5 DPS at 0.02 s per frame gives
                // 0.1 per frame.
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
        /// Starts the first gear's sound at its lowest pitch; a car without gear sounds is silent.
        /// </summary>
        private void PlayEngineSound()
        {
            currentSpeed = 0f;
            currentGear = 0;
            var gears = info.GearSoundSettings;
            if (gears == null || gears.Length == 0)
            {
                return;
            }

            enginePitch = gears[0].PitchMin;
            status.engineSoundID = soundManager.Play(gears[0].Sound, presenterTransform, 1f);
            soundManager.SetPitch(status.engineSoundID, enginePitch);
        }

        /// <summary>
        /// The speed range up to the limit is split evenly between the gears; within a gear the
        /// pitch follows its curve from PitchMin to PitchMax at PitchChangeSpeed per second, and a
        /// gear change crossfades to that gear's sound.
        /// </summary>
        private void ProcessEngineSound()
        {
            var gears = info.GearSoundSettings;
            if (gears == null || gears.Length == 0)
            {
                return;
            }

            var speedRate = maxSpeed > 0f ? Mathf.Clamp01(Mathf.Abs(currentSpeed) / maxSpeed) * gears.Length : 0f;
            var gearIndex = Mathf.Min((int)speedRate, gears.Length - 1);
            var gear = gears[gearIndex];
            if (gearIndex != currentGear)
            {
                currentGear = gearIndex;
                status.engineSoundID = soundManager.CrossfadeTo(status.engineSoundID, gear.Sound, GearCrossfadeTime);
            }

            var gearRate = Mathf.Clamp01(speedRate - gearIndex);
            var targetPitch = Mathf.Lerp(gear.PitchMin, gear.PitchMax, gear.PitchCurve != null ? gear.PitchCurve.Evaluate(gearRate) : gearRate);
            enginePitch = Mathf.MoveTowards(enginePitch, targetPitch, gear.PitchChangeSpeed * Time.deltaTime);
            soundManager.SetPitch(status.engineSoundID, enginePitch);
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
        /// Exit fires only on a full press value of 1, and not from a wreck or a dead driver; the
        /// get-out actor takes the car as it is.
        /// </summary>
        private void ProcessInteractInput(float value)
        {
            if (value != 1f || isStopped || isDestroyed || isPlayerDead)
            {
                return;
            }

            var exitStatus = status;
            var exitPresenter = presenterInstance;
            Stop();
            status = null;
            presenterInstance = null;

            getOutFromCarPlayerActor.Play(exitStatus, exitPresenter, ikController);
        }

        #endregion

        #region Constants

        private const float MinSpeedForLightCrashSound = 3f;
        private const float MinSpeedForHardCrashSound = 10f;
        private const float CollideTimeThreshold = 1f;

        private const float MinSpeedForCollisionDestruction = 2f;
        private const float CollisionCooldown = 2f;
        private const int DamagePerSpeed = 5;

        /// <summary>
        /// Share of bullets that reach the driver of a car with DamagePlayerByProbability.
        /// </summary>
        private const float DriverHitProbability = 0.3f;

        private const float KmhToMs = 1f / 3.6f;
        /// <summary>
        /// Reverse is limited to this share of the forward speed limit.
        /// </summary>
        private const float ReverseSpeedRate = 0.3f;
        /// <summary>
        /// Without input the car slows at this share of its braking rate.
        /// </summary>
        private const float RollOutRate = 0.3f;
        /// <summary>
        /// Below this speed (m/s) opposite input reverses instead of braking.
        /// </summary>
        private const float MinMoveSpeed = 0.5f;
        private const float GearCrossfadeTime = 0.2f;

        private const float waterOffset = 0.3f;
        private const string NoneEffect = "None";

        #endregion

        #region Serialized field

        [SerializeField] private float dropToRagdollDelay = 1f;
        [SerializeField] private float underWaterDPS = 5f;

        #endregion

        #region Inject

        [Inject] private ICarView carView;
        [Inject] private IVFXManager vfxManager;
        [Inject] private ISoundManager soundManager;
        [Inject] private IInputManager inputManager;
        [Inject] private ICameraManager cameraManager;
        [Inject] private IPoolManager poolManager;
        [Inject] private IPlayerManager playerManager;
        [Inject] private ISmartCarManager smartCarManager;
        [Inject] private ICurrentActorProcessor currentActorProcessor;
        [Inject] private IRagdollPlayerActor ragdollPlayerActor;
        [Inject] private IGetOutFromCarPlayerActor getOutFromCarPlayerActor;
        [Inject] private IDestroyedVehiclesManager destroyedVehiclesManager;
        [Inject] private IWaterManager waterManager;
        [Inject] private IStatsManager statsManager;
        [Inject] private ITrafficManager carTrafficManager;
        [Inject] private IPoliceManager policeManager;
        [Inject] private IQuestManager questManager;

        #endregion

        private readonly SimpleDirectedVFXParameters hitVFXParams = new SimpleDirectedVFXParameters();
        private readonly SimpleDirectedVFXParameters directedSparksVFXParams = new SimpleDirectedVFXParameters("Hit/DirectedSparks");
        private readonly ParentedVFXParameters damageVFXParams = new ParentedVFXParameters();
        private readonly HumanoidInVehicleIKController ikController = new HumanoidInVehicleIKController();

        private readonly Dictionary<int, float> collisionFilter = new Dictionary<int, float>();

        private bool isStopped = true;

        private float deadTime;
        private bool isPlayerDead;
        private bool isDestroyed;
        private bool isRagdollDropped;
        private bool inWater;
        private bool isUnderWater;
        private bool isBraking;

        private float currentVehicleHP;
        private float maxHP;
        private float maxSpeed;
        private float acceleration;
        private float currentSpeed;

        private int currentGear;
        private float enginePitch;

        private float lastCollideTime;
        private float lastCollisionTime;

        /// <summary>
        /// x is steering and y is throttle, both -1..1.
        /// </summary>
        private Vector2 inputs;

        private CarStatus status;
        private CarInfo info;

        private IComplexCarPresenter presenterInstance;
        private Transform presenterTransform;
        private Rigidbody rigidBody;
    }
}
