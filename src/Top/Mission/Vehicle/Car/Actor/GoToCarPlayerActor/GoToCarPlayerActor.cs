using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Global.Sound;
using Brarorix.Top.Global.VFX;
using Brarorix.Top.Mission.Actor;
using Brarorix.Top.Mission.Actor.DefaultActor;
using Brarorix.Top.Mission.Actor.RagdollActor;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.QuestManager;
using Brarorix.Top.Mission.SpecialVehicle;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using Brarorix.Top.Mission.Vehicle.Car.Actor.CarPlayerActor;
using Brarorix.Top.Mission.Vehicle.Car.Helpers;
using Brarorix.Top.Mission.Vehicle.Helicopter;
using Brarorix.Top.Mission.Vehicle.Tank;
using Brarorix.Top.Mission.Vehicle.Tank.TankPlayerActor;
using UnityEngine;

namespace Brarorix.Top.Mission.Vehicle.Car.Actor.GoToCarPlayerActor
{
    /// <summary>
    /// Scene-wide actor that gets the player into the vehicle chosen on foot. A tank or helicopter
    /// goes straight to its own actor. A car is taken from the manager that holds it onto a pooled
    /// complex presenter; the player walks to its driver door, the door opens, the player is
    /// seated and the car actor drives on.
    /// </summary>
    [Singleton]
    public class GoToCarPlayerActor : MonoBehaviour, IGoToCarPlayerActor
    {
        private enum Phase
        {
            Walk,
            OpenDoor
        }

        private const string ForwardAnimationStateName = "Forward";
        private const float TurnSpeed = 540f;

        [SerializeField] private ComplexCarPresenter carPresenterPrefab;
        /// <summary>
        /// Walking speed (m/s) towards the driver door.
        /// </summary>
        [SerializeField] private float walkSpeed = 2f;
        /// <summary>
        /// Distance from the door's open point at which the player counts as there.
        /// </summary>
        [SerializeField] private float reachDistance = 0.2f;
        /// <summary>
        /// A walk that takes longer ends with the player put at the door.
        /// </summary>
        [SerializeField] private float maxWalkTime = 5f;
        /// <summary>
        /// A door that takes longer to open counts as open.
        /// </summary>
        [SerializeField] private float maxDoorOpenTime = 1f;

        [Inject] private InjectroContext context;
        [Inject] private ICurrentActorProcessor currentActorProcessor;
        [Inject] private IPlayerManager playerManager;
        [Inject] private IPoolManager poolManager;
        [Inject] private IVehicleManager[] vehicleManagers;
        [Inject] private ISpecialVehicleManager specialVehicleManager;
        [Inject] private ITankPlayerActor tankPlayerActor;
        [Inject] private IHelicopterPlayerActor helicopterPlayerActor;
        [Inject] private ICarPlayerActor carPlayerActor;
        [Inject] private IDefaultPlayerActor defaultPlayerActor;
        [Inject] private IRagdollPlayerActor ragdollPlayerActor;
        [Inject] private IDestroyedVehiclesManager destroyedVehiclesManager;
        [Inject] private IQuestManager questManager;
        [Inject] private IVFXManager vfxManager;
        [Inject] private ISoundManager soundManager;

        private readonly SimpleDirectedVFXParameters hitVFXParams = new SimpleDirectedVFXParameters();
        private List<Collider> playerColliders = new List<Collider>();
        private int forwardHash = -1;

        private bool isStopped = true;
        private Phase phase;
        private float phaseTime;

        private IVehicleManager ownerManager;
        private CarStatus status;
        private CarInfo info;
        private IComplexCarPresenter presenterInstance;
        private IPlayerPresenter playerPresenter;

        #region Life cycle

        /// <summary>
        /// The vehicle is found by its runtime id among the vehicle managers; an id that none of
        /// them can hand over brings the on-foot actor back.
        /// </summary>
        public void Play(int vehicleId)
        {
            if (specialVehicleManager.IsContainsID(vehicleId))
            {
                PlaySpecialVehicle(vehicleId);
                return;
            }

            currentActorProcessor.ProcessNewActor(this);
            isStopped = false;

            ownerManager = GetCarManager(vehicleId);
            VehicleStatus vehicleStatus = ownerManager != null ? ownerManager.RemoveVehicleControl(vehicleId) : null;
            status = vehicleStatus as CarStatus;
            if (status == null)
            {
                if (vehicleStatus != null)
                {
                    ownerManager.AddVehicleControl(vehicleStatus);
                }

                Stop();
                defaultPlayerActor.Play();
                return;
            }

            info = (CarInfo)status.Info;
            presenterInstance = poolManager.GetFromPool(carPresenterPrefab.gameObject).GetComponent<IComplexCarPresenter>();
            presenterInstance.Setup(context, info.Model, status.CurrentVehiclePalette, vehicleId);
            // Restores the car's pose and doors onto the pooled presenter.
            status.RestoreData(presenterInstance);
            presenterInstance.GetRigidBody().mass = info.Mass;

            // The player walks through the car's colliders to the door and is then carried by the
            // car, so the agent, root motion, physics and colliders of the player are off.
            playerPresenter = playerManager.GetCurrentPlayerPresenter();
            playerPresenter.ShowWeapon(false);
            playerPresenter.GetNavMeshAgent().enabled = false;
            playerPresenter.GetAnimator().applyRootMotion = false;
            var playerBody = playerPresenter.GetRigidbody();
            playerBody.velocity = Vector3.zero;
            playerBody.isKinematic = true;

            playerColliders.Clear();
            playerPresenter.GetPlayerColliders(ref playerColliders);
            for (int i = 0; i < playerColliders.Count; i++)
            {
                playerColliders[i].enabled = false;
            }

            phase = Phase.Walk;
            phaseTime = 0f;
        }

        /// <summary>
        /// Getting in needs a vehicle id, so this overload only logs an error and does nothing.
        /// </summary>
        public void Play()
        {
            Debug.LogError("Use Play(int vehicleId) on GoToCarPlayerActor");
        }

        public bool IsStopped()
        {
            return isStopped;
        }

        /// <summary>
        /// Waits for the driver door to open, then seats the player.
        /// </summary>
        public void ProcessUpdate()
        {
            if (isStopped || phase != Phase.OpenDoor)
            {
                return;
            }

            phaseTime += Time.deltaTime;
            if (presenterInstance.IsDoorOpen((int)SitPosition.Driver) || phaseTime >= maxDoorOpenTime)
            {
                SeatAndDrive();
            }
        }

        /// <summary>
        /// Walks the player towards the driver door's open point, turning to face the way.
        /// </summary>
        public void ProcessFixedUpdate()
        {
            if (isStopped || phase != Phase.Walk)
            {
                return;
            }

            var deltaTime = Time.fixedDeltaTime;
            phaseTime += deltaTime;

            var playerTransform = playerPresenter.GetTransform();
            var target = presenterInstance.GetOpenPosition((int)SitPosition.Driver).position;
            var offset = target - playerTransform.position;

            if (offset.magnitude <= reachDistance || phaseTime >= maxWalkTime)
            {
                playerTransform.position = target;
                SetWalkAnimation(0f);
                presenterInstance.OpenDoor((int)SitPosition.Driver);
                phase = Phase.OpenDoor;
                phaseTime = 0f;
                return;
            }

            offset.y = 0f;
            if (offset != Vector3.zero)
            {
                playerTransform.rotation = Quaternion.RotateTowards(playerTransform.rotation,
                    Quaternion.LookRotation(offset, Vector3.up), TurnSpeed * deltaTime);
            }

            playerTransform.position = Vector3.MoveTowards(playerTransform.position, target, walkSpeed * deltaTime);
            SetWalkAnimation(1f);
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
        /// The player's colliders are off on the way, so no collisions reach the player.
        /// </summary>
        public void OnPlayerCollisionEnter(int ownerID, int otherID, Collision collision)
        {
        }

        public Vector3 GetPositionForMap()
        {
            return playerManager.GetCurrentPlayerPresenter().GetTransform().position;
        }

        public Quaternion GetRotationForMap()
        {
            return playerManager.GetCurrentPlayerPresenter().GetTransform().rotation;
        }

        public Vector3 GetNPCTargetOffset()
        {
            return Vector3.up;
        }

        /// <summary>
        /// The player does not drive the car yet.
        /// </summary>
        public bool IsCarIDPlayer(int ID)
        {
            return false;
        }

        public bool IsPlayerCarDrive()
        {
            return false;
        }

        public bool IsCanShoot()
        {
            return false;
        }

        public bool IsCanRegenStamina()
        {
            return true;
        }

        /// <summary>
        /// Refused while getting in.
        /// </summary>
        public bool TeleportPlayer(Vector3 pos, Quaternion rot)
        {
            return false;
        }

        #endregion

        #region IPlayerHittable

        /// <summary>
        /// Hits on the player only play blood and sound for blunt and bullet damage; health loss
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
        /// The blast ends getting in: the car goes back to its manager and the player flies off as
        /// a ragdoll.
        /// </summary>
        public void PlayerExplode(Vector3 explosionDirection, DamageType damageType, float force, ForceMode applyForceMode)
        {
            if (isStopped)
            {
                return;
            }

            Abort();
            ragdollPlayerActor.Play();
            ragdollPlayerActor.PlayerExplode(explosionDirection, damageType, force, applyForceMode);
        }

        /// <summary>
        /// Death ends getting in: the car goes back to its manager and the player falls as a
        /// ragdoll.
        /// </summary>
        public void PlayerDie()
        {
            if (isStopped)
            {
                return;
            }

            Abort();
            ragdollPlayerActor.Play();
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

        /// <summary>
        /// Claims the car being got into, and nothing once stopped.
        /// </summary>
        public bool IsContainsID(int id)
        {
            return !isStopped && status != null && status.VehicleID == id;
        }

        /// <summary>
        /// Damage to the car being got into; at zero health it becomes a wreck and the player
        /// stays on foot.
        /// </summary>
        public void Hit(int ownerID, int otherID, float damage, DamageType damageType, Vector3 hitPos, Vector3 hitDir)
        {
            if (!IsContainsID(ownerID) || status.IsDead)
            {
                return;
            }

            if (damageType == DamageType.Bullet)
            {
                hitVFXParams.Set("Hit/Sparks");
                hitVFXParams.Set(hitPos, -hitDir);
                vfxManager.PlayEffect(hitVFXParams);
            }

            status.CurrentHealth -= damage;
            if (status.CurrentHealth > 0f)
            {
                return;
            }

            int id = status.VehicleID;
            RestorePlayer();
            status.SaveData(presenterInstance);
            poolManager.ReturnToPool(presenterInstance.GetRootGameObject());
            destroyedVehiclesManager.DestroyVehicle(status);
            questManager.VehicleWasDestroy(id);

            Stop();
            defaultPlayerActor.Play();
        }

        public bool IsHitTargetLivelyAndNotDead(int targetID, Vector3 hitPos, Vector3 hitDir)
        {
            return IsContainsID(targetID) && !status.IsDead;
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

        public void RepairVehicle(float amount)
        {
            status.CurrentHealth = Mathf.Clamp(status.CurrentHealth + amount, 0f, info.DefaultHealth);
        }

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
        /// A tank or a helicopter is boarded by its own actor, which takes it from the special
        /// vehicle manager.
        /// </summary>
        private void PlaySpecialVehicle(int vehicleId)
        {
            VehicleStatus specialStatus = specialVehicleManager.GetSpecialVehicleStatus(vehicleId);
            questManager.PlayerGetInVehicleAction(vehicleId, specialStatus.Info.GetName());

            if (specialStatus is TankStatus)
            {
                tankPlayerActor.Play(vehicleId);
            }
            else if (specialStatus is HelicopterStatus)
            {
                helicopterPlayerActor.Play(vehicleId);
            }
            else
            {
                defaultPlayerActor.Play();
            }
        }

        /// <summary>
        /// The car manager that holds the vehicle and lets the player in, or null.
        /// </summary>
        private IVehicleManager GetCarManager(int vehicleId)
        {
            for (int i = 0; i < vehicleManagers.Length; i++)
            {
                IVehicleManager manager = vehicleManagers[i];
                if (manager != specialVehicleManager && manager.IsContainsID(vehicleId) && manager.IsPlayerCanGetInVehicle(vehicleId))
                {
                    return manager;
                }
            }

            return null;
        }

        /// <summary>
        /// Seats the player as the helicopter does (parented to the car, snapped to the driver
        /// seat), closes the door and hands the car to the car actor.
        /// </summary>
        private void SeatAndDrive()
        {
            playerPresenter.ToggleHatAccessory(false);

            var playerTransform = playerPresenter.GetTransform();
            playerTransform.SetParent(presenterInstance.GetRootGameObject().transform, false);
            var sitTransform = presenterInstance.GetSitPosition((int)SitPosition.Driver);
            playerTransform.position = sitTransform.position;
            playerTransform.rotation = sitTransform.rotation;

            presenterInstance.CloseDoor((int)SitPosition.Driver);

            var driveStatus = status;
            var drivePresenter = presenterInstance;
            Stop();
            carPlayerActor.Play(driveStatus, drivePresenter);
        }

        /// <summary>
        /// Ends getting in on the way: the player is back on foot where they stand and a living car
        /// goes back to its manager at its pose.
        /// </summary>
        private void Abort()
        {
            RestorePlayer();

            status.SaveData(presenterInstance);
            poolManager.ReturnToPool(presenterInstance.GetRootGameObject());
            ownerManager.AddVehicleControl(status);

            Stop();
        }

        /// <summary>
        /// Undoes what getting in switched off on the player.
        /// </summary>
        private void RestorePlayer()
        {
            SetWalkAnimation(0f);
            playerPresenter.GetTransform().parent = null;
            for (int i = 0; i < playerColliders.Count; i++)
            {
                playerColliders[i].enabled = true;
            }

            playerColliders.Clear();
            playerPresenter.ShowWeapon(true);
            playerPresenter.ToggleHatAccessory(true);
        }

        private void Stop()
        {
            isStopped = true;
            status = null;
            info = null;
            presenterInstance = null;
            ownerManager = null;
        }

        private void SetWalkAnimation(float forward)
        {
            if (forwardHash == -1)
            {
                forwardHash = Animator.StringToHash(ForwardAnimationStateName);
            }

            playerPresenter.GetAnimator().SetFloat(forwardHash, forward);
        }

        #endregion
    }
}
