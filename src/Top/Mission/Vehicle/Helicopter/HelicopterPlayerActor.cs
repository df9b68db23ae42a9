/*
 * Runs the player while they fly a helicopter. Play(int) takes the vehicle's saved status from the
 * special-vehicle manager and spawns a pooled presenter. It then seats the player, equips the
 * vehicle weapons and connects input, stats, camera and the air UI. Each frame, axis inputs feed a
 * HelicopterMoveController, engine force drives the blade sound and blade rotation, and the water
 * depth is checked. Hits and collisions lower a stat-scaled HP that is mirrored into
 * status.CurrentHealth; at zero the presenter is swapped for a wreck, the player dies and the body
 * later goes to the ragdoll actor. Exiting or dying runs RemoveVehicle and then Stop before
 * another actor plays.
 */
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.Input;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Common.Stats;
using Brarorix.Top.Global.Sound;
using Brarorix.Top.Global.Stats;
using Brarorix.Top.Global.VFX;
using Brarorix.Top.Mission.Actor;
using Brarorix.Top.Mission.Actor.DefaultActor;
using Brarorix.Top.Mission.Actor.RagdollActor;
using Brarorix.Top.Mission.AirUI;
using Brarorix.Top.Mission.Camera;
using Brarorix.Top.Mission.Camera.Behaviour;
using Brarorix.Top.Mission.Inventory;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.Police;
using Brarorix.Top.Mission.PlayerShoot;
using Brarorix.Top.Mission.SpecialVehicle;
using Brarorix.Top.Mission.TrafficManager;
using Brarorix.Top.Mission.UniversalDialing.CollisionEnter;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using Brarorix.Top.Mission.WaterManager;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Brarorix.Top.Mission.Vehicle.Helicopter
{
    /// <summary>
    /// One instance serves every boarding, so Play resets all per-flight flags each time.
    /// </summary>
    [Singleton]
    public class HelicopterPlayerActor : MonoBehaviour, IHelicopterPlayerActor
    {
        #region Life cycle

        public void Play(int vehicleId)
        {
            // Registers this actor as current before any check, so even a rejected id passes
            // through here.
            currentActorProcessor.ProcessNewActor(this);

            // Reset before the id check, so a failed boarding still reaches Stop from a clean
            // state.
            isStopped = false;
            isPlayerDead = false;
            isRagdollDropped = false;
            isDestroyed = false;

            // An id unknown to the special-vehicle manager cannot be flown, so control falls back
            // to the on-foot default actor.
            if (!specialVehicleManager.IsContainsID(vehicleId))
            {
                Stop();
                defaultPlayerActor.Play();

                return;
            }

            // Taking the status out of the manager makes this actor its owner while flying;
            // RemoveVehicle gives it back with AddVehicleControl.
            status = specialVehicleManager.RemoveVehicleControl(vehicleId) as HelicopterStatus;
            info = status.Info as HelicopterInfo;

            presenterInstance = poolManager.GetFromPool(specialVehicleManager.GetComplexHelicopterPresenter()).GetComponent<IComplexHelicopterPresenter>();

            presenterInstance.Setup(SceneContext.Instance, status.Info.Model, status.CurrentVehiclePalette, vehicleId);
            // Puts the saved pose and blade angles back onto the freshly pooled presenter.
            status.RestoreData(presenterInstance);

            var rigidBody = presenterInstance.GetRigidBody();
            rigidBody.mass = info.Mass;
            inVehicleAnimatorController = info.InVehiclePlayerAnimator;
            presenterTransform = presenterInstance.GetRootGameObject().transform;
            cameraManager.SetFollowTarget(presenterTransform, false);
            cameraManager.SetMode(CameraBehaviourNames.ThirdPersonVehicleWithGunCameraName, false);
            cameraManager.SetConfig(info.GetName());

            modelHelper = presenterInstance.GetModelHelperHel();
            // The controller starts from the engine force saved in the status, so re-entering
            // keeps the rotor speed the helicopter had.
            moveController = new HelicopterMoveController(rigidBody, cameraManager, modelHelper.GetSensor(), status.EngineForce);
            soundID = HelicopterUtils.PlayBladeSound(soundManager, info.BladeSound, presenterTransform);

            // Kept on the status as well, so the sound ID travels with the vehicle.
            status.SoundID = soundID;

            // A fresh Inputs object keeps axis values from an earlier flight from carrying over.
            inputs = new Inputs();

            // Needs status, info and moveController already set, because it reads the first two
            // and pushes the speed stat into the third.
            UpdateStatsValues(new StatsRecalculateEventParametrs());
            SubscribeOnInputs();

            var playerPresent = playerManager.GetCurrentPlayerPresenter();
            playerPresent.ShowWeapon(false);
            playerPresent.SetAnimatorController(inVehicleAnimatorController);
            // Navigation, root motion and physics are switched off so the body only rides along as
            // a child of the helicopter.
            playerPresent.GetNavMeshAgent().enabled = false;
            playerPresent.GetAnimator().applyRootMotion = false;
            playerPresent.GetRigidbody().isKinematic = true;
            playerPresent.ToggleHatAccessory(false);

            // The list is reused across boardings; its colliders stay disabled for the whole
            // flight.
            playerColliders.Clear();
            playerPresent.GetPlayerColliders(ref playerColliders);
            for (int i = 0; i < playerColliders.Count; i++)
            {
                playerColliders[i].enabled = false;
            }

            var playerTransform = playerPresent.GetTransform();
            // worldPositionStays is false, and the seat's world pose is then copied over, so the
            // result depends only on the seat transform.
            playerTransform.SetParent(presenterInstance.GetRootGameObject().transform, false);
            var sitTransform = presenterInstance.GetSitPosition();

            playerTransform.position = sitTransform.position;
            playerTransform.rotation = sitTransform.rotation;

            // The launcher takes slot 1 and the machine gun slot 0.
            inventoryManager.EquipVehicleWeapon(info.LauncherGunName, presenterInstance.GetLaunchGunFirePoints(), 1);
            inventoryManager.EquipVehicleWeapon(info.MachineGunWeaponName, presenterInstance.GetMachineGunFirePoints(), 0);

            // Aim is limited to 60 degrees horizontally and 45 vertically, passed in radians.
            shootManager.SetBoundAngels(XMaxAngle, YMaxAngle);

            // Removed again in Stop, so recalculated stats only reach an active flight.
            statsManager.AddListener<StatsRecalculateEvent>(UpdateStatsValues, EventContextType.Scene);

            helicopterView.Open();
        }

        /// <summary>
        /// Only logs an error; this actor can only start through Play(int) with a vehicle id.
        /// </summary>
        public void Play()
        {
            Debug.LogError("Нельзя использовать данный метод на HelicopterPlayerActor, используйте Play(int vehicleId)");
        }

        public bool IsStopped()
        {
            return isStopped;
        }

        public void ProcessUpdate()
        {
            #region Dead player Body Movement

            // While dead, the body slides along its local negative right at one unit per second.
            // After dropToRagdollDelay seconds (default 1) it is unparented, the vehicle is handed
            // back, the actor stops and the ragdoll actor takes over. isRagdollDropped limits this
            // to a single time.
            if (isPlayerDead)
            {
                deadTime += Time.deltaTime;
                var playerTransform = playerManager.GetCurrentPlayerPresenter().GetTransform();
                playerTransform.position -= playerTransform.right * Time.deltaTime;

                if (deadTime > dropToRagdollDelay && !isRagdollDropped)
                {
                    isRagdollDropped = true;

                    playerTransform.parent = null;
                    RemoveVehicle();
                    Stop();

                    ragdollPlayerActor.Play();

                    return;
                }
            }

            #endregion

            // Skipped once wrecked, because the presenter and its blades are back in the pool.
            if (!isStopped && !isDestroyed)
            {
                HelicopterUtils.SoundProcess(soundManager, soundID, moveController.GetEngineForce());
                HelicopterUtils.UpdateBlades(moveController.GetEngineForce(), modelHelper.BladeSmall,
                    modelHelper.BladeBig, modelHelper.BladeRotationSpeed);
            }

            // Runs every frame, including after destruction.
            ProcessWater();
        }

        public void ProcessFixedUpdate()
        {
            // In water, move input is not applied at all.
            if (inWater)
            {
                return;
            }

            moveController.Move(inputs);
        }

        public void ProcessLateUpdate()
        {
        }

        #endregion

        #region IPlayerActor

        public void HandleInteractEvent(IInteractEvent interactEvent)
        {
        }

        #endregion

        #region IPlayerActorWithVehicle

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
            // NPCs aim 1.5 units above the reported position.
            return Vector3.up * 1.5f;
        }

        public bool IsCarIDPlayer(int ID)
        {
            // Goes through IsContainsID, so it turns false as soon as the actor is stopped.
            return IsContainsID(ID);
        }

        public bool IsPlayerCarDrive()
        {
            return true;
        }

        public bool IsCanShoot()
        {
            return true;
        }

        public bool IsCanRegenStamina()
        {
            return true;
        }

        public bool TeleportPlayer(Vector3 pos, Quaternion rot)
        {
            // Teleporting is always refused while flying.
            return false;
        }

        #endregion

        #region IVehicleHitReceiver

        /// <summary>
        /// Only plays effects and applies no damage. Blunt and bullet hits spawn blood facing back
        /// along the hit direction, with a melee or bullet body sound; the other types do nothing.
        /// </summary>
        public void PlayerHit(float damage, DamageType damageType, Vector3 hitPos, Vector3 hitDir)
        {
            switch (damageType)
            {
                case DamageType.Simple:
                    break;
                case DamageType.Blunt:
                    {
                        hitVFXParams.Set("Hit/Blood");
                        hitVFXParams.Set(hitPos, -hitDir);
                        vfxManager.PlayEffect(hitVFXParams);

                        soundManager.Play("Hit/Melee/Body", hitPos);
                        break;
                    }
                case DamageType.Bullet:
                    {
                        hitVFXParams.Set("Hit/Blood");
                        hitVFXParams.Set(hitPos, -hitDir);
                        vfxManager.PlayEffect(hitVFXParams);

                        soundManager.Play("Hit/Bullet/Body", hitPos);
                        break;
                    }
                case DamageType.Slice:
                    break;
                case DamageType.Water:
                    break;
                case DamageType.Energy:
                    break;
            }
        }

        public void Hit(int ownerID, int otherID, float damage, DamageType damageType, Vector3 hitPos, Vector3 hitDir)
        {
            // Only hits on this helicopter's own ID count, and only while it is active and not
            // wrecked.
            if (status == null || presenterInstance == null || isStopped)
            {
                return;
            }

            if (status.VehicleID != ownerID)
            {
                return;
            }

            // Example: with maxHP 150 and 30 HP left, a 40-damage hit gives -10 and triggers
            // destruction below.
            currentVehicleHP -= damage;
            UpdateCarOriginalHP();
            EmitHitParticle(damageType, hitPos, hitDir);

            // The player is unparented before the presenter returns to the pool, so the body is
            // not pooled with it. The saved pose makes the wreck appear in the same place. A null
            // presenter and isDestroyed make later hits return early and stop RemoveVehicle from
            // pooling it a second time.
            if (currentVehicleHP <= 0f && !status.IsDead)
            {
                var playerTransform = playerManager.GetCurrentPlayerPresenter().GetTransform();

                playerTransform.parent = null;
                status.SaveData(presenterInstance);
                poolManager.ReturnToPool(presenterInstance.GetRootGameObject());
                presenterInstance = null;
                isDestroyed = true;

                presenterTransform = destroyedVehiclesManager.DestroyVehicle(status);
                cameraManager.SetFollowTarget(presenterTransform, false);
                playerTransform.parent = presenterTransform;
                playerManager.CallDie();
            }
        }

        public bool IsHitTargetLivelyAndNotDead(int targetID, Vector3 hitPos, Vector3 hitDir)
        {
            // Always false for this actor.
            return false;
        }

        public void PlayerExplode(Vector3 explosionDirection, DamageType damageType, float force,
            ForceMode applyForceMode)
        {
        }

        /// <summary>
        /// Starts the timer that ProcessUpdate uses to slide the body and then hand it to the
        /// ragdoll.
        /// </summary>
        public void PlayerDie()
        {
            isPlayerDead = true;
            isRagdollDropped = false;
            deadTime = 0f;
        }

        public void PlayerResurrect()
        {
        }

        #endregion

        #region IIKReactable

        public void ProcessPlayerAnimatorIK(int layerIndex)
        {
        }

        #endregion

        #region IHitReceiverManager

        public bool IsContainsID(int id)
        {
            // Returns true only while running and only for the current status's vehicle ID.
            if (isStopped)
            {
                return false;
            }

            if (status != null && status.VehicleID == id)
            {
                return true;
            }

            return false;
        }

        #endregion

        #region ICollisionEnterManager

        public void CollisionEnter(int ownerID, int otherID, Collision collision)
        {
            // Ignores collisions that belong to another vehicle, that arrive while stopped or
            // wrecked, or that have no contacts.
            if (status == null || presenterInstance == null || status.VehicleID != ownerID || isStopped ||
                collision.contacts.Length == 0)
            {
                return;
            }

            // Effects run before the damage check, so even slow bumps can spark and sound.
            HandleCollideEffects(otherID, collision);

            // The contact normals are averaged into one direction, and the closing speed along it
            // sets the damage.
            var normalSum = Vector3.zero;
            for (var i = 0; i < collision.contacts.Length; i++)
            {
                normalSum += collision.contacts[i].normal;
            }

            normalSum = normalSum.normalized;
            var normalVelocity = Vector3.Dot(collision.relativeVelocity, normalSum);

            // Example: a closing speed of 6 is above 2 and gives 6 × 5 = 30 damage; 2 or less
            // gives none.
            if (normalVelocity > MinSpeedForCollisionDestruction)
            {
                var damage = normalVelocity * DamagePerSpeed;
                currentVehicleHP -= damage;
                UpdateCarOriginalHP();
            }

            // Same destruction path as in Hit.
            if (currentVehicleHP <= 0f && !status.IsDead)
            {
                var playerTransform = playerManager.GetCurrentPlayerPresenter().GetTransform();
                playerTransform.parent = null;
                
                status.SaveData(presenterInstance);
                poolManager.ReturnToPool(presenterInstance.GetRootGameObject());
                presenterInstance = null;
                isDestroyed = true;

                presenterTransform = destroyedVehiclesManager.DestroyVehicle(status);
                cameraManager.SetFollowTarget(presenterTransform, false);
                playerTransform.parent = presenterTransform;
                playerManager.CallDie();
                return;
            }

            // A police car hit by the player reports a KnockCarOnCar crime at most once every 2
            // seconds.
            if (Time.time - lastCollisionTime > CollisionCooldown)
            {
                var isPlayer = playerManager.IsCarIDPlayer(ownerID);
                var isPolice = carTrafficManager.IsIDPoliceman(otherID);

                if (isPlayer && isPolice)
                {
                    policeManager.PlayerCreateCriminal(Criminal.KnockCarOnCar, otherID, playerManager.GetPlayerPosition());
                    lastCollisionTime = Time.time;
                }
            }
        }

        #endregion

        #region IPlayerActorWithVehicle 

        public bool IsVehicleInited()
        {
            // info is set in Play and cleared in Stop.
            return info != null;
        }

        public bool IsVehicleAlive()
        {
            return !status.IsDead;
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
        /// Repairs the base health value, clamped to 0..DefaultHealth; the stat-scaled
        /// currentVehicleHP is rescaled to match right away.
        /// </summary>
        public void RepairVehicle(float amount)
        {
            // Example: DefaultHealth 100, health 70, repair 50 gives 120, clamped to 100; with
            // maxHP 150, currentVehicleHP becomes 150.
            status.CurrentHealth += amount;
            status.CurrentHealth = Mathf.Clamp(status.CurrentHealth, 0f, info.DefaultHealth);
            currentVehicleHP = maxHP * (status.CurrentHealth / info.DefaultHealth);
        }

        public void SetCarRemovableInactiveSector(int idCar, bool removableInactiveSector)
        {
        }

        #endregion

        #region Private methods

        /// <summary>
        /// maxHP is DefaultHealth plus the CarHealth stat, and current HP keeps the fraction stored
        /// in the status. Example: DefaultHealth 100, stat 50, stored health 80 gives a ratio of
        /// 0.8, maxHP 150 and current HP 120. This runs in Play and on each StatsRecalculateEvent.
        /// </summary>
        private void UpdateStatsValues(StatsRecalculateEventParametrs statsEvent)
        {
            healthStat = statsManager.GetStatValue(StatTypes.CarHealth);
            float previuosHPRate = status.CurrentHealth / info.DefaultHealth;

            maxHP = info.DefaultHealth + healthStat;
            currentVehicleHP = maxHP * previuosHPRate;

            var currentParameters = new UpdateMoveValues()
            {
                SpeedStat = statsManager.GetStatValue(StatTypes.CarSpeed),
            };
            moveController.UpdateMoveParameters(currentParameters);
        }

        /// <summary>
        /// Throttles crash effects per other object. If more than a second has passed since the
        /// last effect, the whole filter is cleared; otherwise an object that produced an effect
        /// within the last second is skipped. The clear or the remove runs first, so the later Add
        /// never meets a key already in the filter.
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
            else if (collisionFilter.TryGetValue(otherID, out lastCollideTime))
            {
                if (currentTime - lastCollideTime < CollideTimeThreshold)
                {
                    return;
                }
                collisionFilter.Remove(otherID);
            }

            // Impacts with a closing speed under 3 make no sound or sparks.
            if (collisionNormalVelocity < MinSpeedForLightCrashSound)
            {
                return;
            }

            // Crossing twice leaves the part of the relative velocity that lies along the contact
            // surface, so sparks spray along it.
            var cross = Vector3.Cross(Vector3.Cross(contactPoint.normal, collision.relativeVelocity), contactPoint.normal).normalized;
            directedSparksVFXParams.Set(contactPoint.point, cross + collision.relativeVelocity);
            vfxManager.PlayEffect(directedSparksVFXParams);

            // Under 10 plays the light crash sound, and 10 or more the hard one; both record the
            // time in the filter.
            if (collisionNormalVelocity < MinSpeedForHardCrashSound)
            {
                soundManager.Play("Hit/Car/Light", contactPoint.point);
                collisionFilter.Add(otherID, currentTime);
                lastCollideTime = currentTime;
            }
            else if (collisionNormalVelocity >= MinSpeedForHardCrashSound)
            {
                soundManager.Play("Hit/Car/Hard", contactPoint.point);
                collisionFilter.Add(otherID, currentTime);
                lastCollideTime = currentTime;
            }
        }

        /// <summary>
        /// Undoes what Play set up: input, underwater effect, weapon and hat visibility, move
        /// controller, stats listener and vehicle weapons. It leaves presenter and status alone, so
        /// RemoveVehicle has to run before it while moveController still exists.
        /// </summary>
        private void Stop()
        {
            UnsubscribeOnInputs();
            waterManager.ToggleUnderwaterEffect(false);

            info = null;
            isStopped = true;
            var playerPresenter = playerManager.GetCurrentPlayerPresenter();
            playerPresenter.ShowWeapon(true);
            playerPresenter.ToggleHatAccessory(true);
            moveController?.DeInit();
            moveController = null;
            statsManager.RemoveListener<StatsRecalculateEvent>(UpdateStatsValues, EventContextType.Scene);

            collisionFilter.Clear();
            inventoryManager.UnequipVehicleWeapon();
        }

        /// <summary>
        /// Maps the stat-scaled HP back to base health by keeping the fraction. Example: 120 of 150
        /// gives 0.8, which is 80 of DefaultHealth 100.
        /// </summary>
        private void UpdateCarOriginalHP()
        {
            float rate = currentVehicleHP / maxHP;
            status.CurrentHealth = info.DefaultHealth * rate;
        }

        /// <summary>
        /// On the hull, only bullet hits show sparks.
        /// </summary>
        private void EmitHitParticle(DamageType damageType, Vector3 hitPos, Vector3 hitDir)
        {
            switch (damageType)
            {
                case DamageType.Simple:
                    break;
                case DamageType.Blunt:
                    break;
                case DamageType.Slice:
                    break;
                case DamageType.Bullet:
                    hitVFXParams.Set("Hit/Sparks");
                    hitVFXParams.Set(hitPos, -hitDir);
                    vfxManager.PlayEffect(hitVFXParams);
                    break;
                case DamageType.Water:
                    break;
                case DamageType.Energy:
                    break;
            }
        }

        #endregion

        #region Input

        /// <summary>
        /// Must stay paired with UnsubscribeOnInputs and use the same delegates.
        /// </summary>
        private void SubscribeOnInputs()
        {
            inputManager.SubscribeToInputEvent(InputType.HorizontalMove, UpdateXInput);
            inputManager.SubscribeToInputEvent(InputType.VerticalMove, UprateZInput);
            inputManager.SubscribeToInputEvent(InputType.VerticalHelicopter, UpdateYInput);
            inputManager.SubscribeToInputEvent(InputType.Interact, ProcessInteractInput);
        }

        private void UnsubscribeOnInputs()
        {
            inputManager.UnsubscribeFromInputEvent(InputType.HorizontalMove, UpdateXInput);
            inputManager.UnsubscribeFromInputEvent(InputType.VerticalMove, UprateZInput);
            inputManager.UnsubscribeFromInputEvent(InputType.VerticalHelicopter, UpdateYInput);
            inputManager.UnsubscribeFromInputEvent(InputType.Interact, ProcessInteractInput);
        }

        /// <summary>
        /// Axis values are only stored here; moveController.Move reads them in FixedUpdate.
        /// </summary>
        void UprateZInput(float value)
        {
            inputs.ZInput = value;
        }
        void UpdateXInput(float value)
        {
            inputs.XInput = value;
        }
        void UpdateYInput(float value)
        {
            inputs.YInput = value;
        }

        /// <summary>
        /// Only a value of exactly 1 counts as exiting. Unparenting comes first, then RemoveVehicle
        /// (which reads engine force), then Stop (which drops the controller).
        /// </summary>
        private void ProcessInteractInput(float value)
        {
            if (value != 1f)
            {
                return;
            }

            playerManager.GetCurrentPlayerPresenter().GetTransform().parent = null;
            RemoveVehicle();
            Stop();

            defaultPlayerActor.Play();
        }

        /// <summary>
        /// An intact helicopter saves its engine force and pose, returns to the pool and goes back
        /// to the special-vehicle manager so it can be boarded again. A wreck was already pooled
        /// and its status is not returned. status is cleared in both cases.
        /// </summary>
        private void RemoveVehicle()
        {
            if (!isDestroyed)
            {
                status.EngineForce = moveController.GetEngineForce();
                status.SaveData(presenterInstance);
                poolManager.ReturnToPool(presenterInstance.GetRootGameObject());
                presenterInstance = null;
                specialVehicleManager.AddVehicleControl(status);
            }
            
            status = null;
        }

        private void ProcessWater()
        {
            // A probe 0.3 above the player sets inWater on any water contact, which blocks
            // movement.
            var waterInteractionType = waterManager.GetWaterInteractionType(playerManager.GetCurrentPlayerPresenter().GetTransform().position + waterOffset * Vector3.up);
            inWater = waterInteractionType != WaterInteractionType.None;

            waterInteractionType = waterManager.GetWaterInteractionType(playerManager.GetPlayerPosition());
            // Swimming or underwater depth at the player switches on the effect and the in-water
            // camera. It also damages the player by underWaterDPS per second (default 5), scaled
            // by deltaTime.
            var isUnderWater = waterInteractionType == WaterInteractionType.Swiming || waterInteractionType == WaterInteractionType.Underwater;
            waterManager.ToggleUnderwaterEffect(isUnderWater);
            if (isUnderWater)
            {
                cameraManager.SetMode(CameraBehaviourNames.CarInWaterCameraName, info.GetName(), false);
                playerManager.Hit(playerManager.GetPlayerID(), -1, underWaterDPS * Time.deltaTime, DamageType.Water, Vector3.zero, Vector3.zero);
            }
            else
            {
                cameraManager.SetMode(CameraBehaviourNames.ThirdPersonVehicleWithGunCameraName, info.GetName(), false);
            }
        }

        #endregion
        
        #region Constants

        /// <summary>
        /// These thresholds are closing speeds along the contact normal.
        /// </summary>
        private const float MinSpeedForLightCrashSound = 3f;
        private const float MinSpeedForHardCrashSound = 10f;
        private const float CollideTimeThreshold = 1f;

        private const float MinSpeedForCollisionDestruction = 2f;
        private const float CollisionCooldown = 2f;

        private const float XMaxAngle = 60f * Mathf.Deg2Rad;
        private const float YMaxAngle = 45f * Mathf.Deg2Rad;

        /// <summary>
        /// Damage per unit of closing speed above MinSpeedForCollisionDestruction.
        /// </summary>
        private const int DamagePerSpeed = 5;

        private const float waterOffset = 0.3f;

        #endregion
        
        #region Serialized field

        /// <summary>
        /// Seconds the dead body stays in the helicopter before becoming a ragdoll.
        /// </summary>
        [SerializeField] private float dropToRagdollDelay = 1f;
        [SerializeField] private float underWaterDPS = 5f;

        #endregion

        #region Inject

        [Inject] private IAirView helicopterView;
        [Inject] private IVFXManager vfxManager;
        [Inject] private ISoundManager soundManager;
        [Inject] private IInputManager inputManager;
        [Inject] private ICameraManager cameraManager;
        [Inject] private IPoolManager poolManager;
        [Inject] private IPlayerManager playerManager;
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
        [Inject] private IPlayerShootManager shootManager;

        #endregion

        private readonly SimpleDirectedVFXParameters hitVFXParams = new SimpleDirectedVFXParameters();
        private readonly SimpleDirectedVFXParameters directedSparksVFXParams = new SimpleDirectedVFXParameters("Hit/DirectedSparks");

        /// <summary>
        /// Maps another object's ID to the time it last produced a crash effect.
        /// </summary>
        private readonly Dictionary<int, float> collisionFilter = new Dictionary<int, float>();

        /// <summary>
        /// Starts true so the actor reports stopped until Play runs.
        /// </summary>
        private bool isStopped = true;

        private float deadTime;
        private bool isPlayerDead;
        private bool isDestroyed;
        private bool isRagdollDropped;
        private bool inWater;

        private List<Collider> playerColliders = new List<Collider>();

        /// <summary>
        /// currentVehicleHP runs from 0 to maxHP, while status.CurrentHealth runs from 0 to
        /// DefaultHealth.
        /// </summary>
        private float currentVehicleHP;
        private float maxHP;
        private float healthStat;

        /// <summary>
        /// The crash-effect timer and the police-report timer are kept apart.
        /// </summary>
        private float lastCollideTime;

        private float lastCollisionTime;

        private int launchGunSlot;
        private int machineGunSlot;
        
        private int soundID;

        private HelicopterMoveController moveController;

        private RuntimeAnimatorController inVehicleAnimatorController;

        private Inputs inputs;

        private HelicopterStatus status;
        private HelicopterInfo info;

        private IComplexHelicopterPresenter presenterInstance;
        private HelicopterModelHelper modelHelper;

        private Transform presenterTransform;
    }
}
