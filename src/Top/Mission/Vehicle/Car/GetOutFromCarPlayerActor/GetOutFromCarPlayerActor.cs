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
using Brarorix.Top.Mission.SmartCars;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using Brarorix.Top.Mission.Vehicle.Car.Actor.CarPlayerActor;
using Brarorix.Top.Mission.Vehicle.Car.Helpers;
using UnityEngine;

namespace Brarorix.Top.Mission.Vehicle.Car.GetOutFromCarPlayerActor
{
    /// <summary>
    /// Scene-wide actor that gets the player out of the car the car actor has stopped driving: the
    /// driver door opens, the player stands at its open point, the car goes to the smart car
    /// manager as it is and the on-foot actor takes over.
    /// </summary>
    [Singleton]
    public class GetOutFromCarPlayerActor : MonoBehaviour, IGetOutFromCarPlayerActor
    {
        /// <summary>
        /// A door that takes longer to open counts as open.
        /// </summary>
        [SerializeField] private float maxDoorOpenTime = 1f;

        [Inject] private ICurrentActorProcessor currentActorProcessor;
        [Inject] private IPlayerManager playerManager;
        [Inject] private IPoolManager poolManager;
        [Inject] private ISmartCarManager smartCarManager;
        [Inject] private IDefaultPlayerActor defaultPlayerActor;
        [Inject] private IRagdollPlayerActor ragdollPlayerActor;
        [Inject] private IDestroyedVehiclesManager destroyedVehiclesManager;
        [Inject] private IQuestManager questManager;
        [Inject] private IVFXManager vfxManager;
        [Inject] private ISoundManager soundManager;

        private readonly SimpleDirectedVFXParameters hitVFXParams = new SimpleDirectedVFXParameters();
        private List<Collider> playerColliders = new List<Collider>();

        private bool isStopped = true;
        private float doorTime;

        private CarStatus status;
        private IComplexCarPresenter presenterInstance;
        /// <summary>
        /// The driver's in-vehicle IK state, kept for the exit.
        /// </summary>
        private HumanoidInVehicleIKController ikController;

        #region Life cycle

        /// <summary>
        /// Opens the driver door of the car that was driven; the player stays seated until it is
        /// open.
        /// </summary>
        public void Play(CarStatus status, IComplexCarPresenter carPresenterInstance, HumanoidInVehicleIKController controller)
        {
            currentActorProcessor.ProcessNewActor(this);
            isStopped = false;
            doorTime = 0f;

            this.status = status;
            presenterInstance = carPresenterInstance;
            ikController = controller;

            presenterInstance.OpenDoor((int)SitPosition.Driver);
        }

        /// <summary>
        /// Getting out needs the car, so this overload only logs an error and does nothing.
        /// </summary>
        public void Play()
        {
            Debug.LogError("Use Play(CarStatus status, IComplexCarPresenter carPresenterInstance, HumanoidInVehicleIKController controller) on GetOutFromCarPlayerActor");
        }

        public bool IsStopped()
        {
            return isStopped;
        }

        /// <summary>
        /// Waits for the driver door to open, then lets the player out.
        /// </summary>
        public void ProcessUpdate()
        {
            if (isStopped)
            {
                return;
            }

            doorTime += Time.deltaTime;
            if (presenterInstance.IsDoorOpen((int)SitPosition.Driver) || doorTime >= maxDoorOpenTime)
            {
                GetOut();
                defaultPlayerActor.Play();
            }
        }

        public void ProcessFixedUpdate()
        {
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
        /// The player's colliders are off while seated, so no collisions reach the player.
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
        /// The car being left still counts as the player's.
        /// </summary>
        public bool IsCarIDPlayer(int ID)
        {
            return IsContainsID(ID);
        }

        public bool IsPlayerCarDrive()
        {
            return !isStopped;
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
        /// Refused while getting out.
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
        /// The blast throws the player out at once, as a ragdoll.
        /// </summary>
        public void PlayerExplode(Vector3 explosionDirection, DamageType damageType, float force, ForceMode applyForceMode)
        {
            if (isStopped)
            {
                return;
            }

            GetOut();
            ragdollPlayerActor.Play();
            ragdollPlayerActor.PlayerExplode(explosionDirection, damageType, force, applyForceMode);
        }

        /// <summary>
        /// Death lets the player fall out at once, as a ragdoll.
        /// </summary>
        public void PlayerDie()
        {
            if (isStopped)
            {
                return;
            }

            GetOut();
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
        /// Claims the car being left, and nothing once stopped.
        /// </summary>
        public bool IsContainsID(int id)
        {
            return !isStopped && status != null && status.VehicleID == id;
        }

        /// <summary>
        /// Damage to the car being left; at zero health it becomes a wreck instead of going to the
        /// smart car manager.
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

            GetOut();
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
            return status != null;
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
            return status.Info.DefaultHealth;
        }

        public void RepairVehicle(float amount)
        {
            status.CurrentHealth = Mathf.Clamp(status.CurrentHealth + amount, 0f, status.Info.DefaultHealth);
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
        /// Stands the player at the driver door's open point with the colliders back on; the car,
        /// saved with its open door, goes to the smart car manager (or becomes a wreck at zero
        /// health). The caller hands the player to the next actor.
        /// </summary>
        private void GetOut()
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

            playerColliders.Clear();
            playerPresenter.GetPlayerColliders(ref playerColliders);
            for (int i = 0; i < playerColliders.Count; i++)
            {
                playerColliders[i].enabled = true;
            }

            playerPresenter.ToggleHatAccessory(true);

            status.SaveData(presenterInstance);
            poolManager.ReturnToPool(presenterInstance.GetRootGameObject());

            if (status.CurrentHealth > 0f)
            {
                smartCarManager.AddVehicleControl(status);
            }
            else
            {
                int id = status.VehicleID;
                destroyedVehiclesManager.DestroyVehicle(status);
                questManager.VehicleWasDestroy(id);
            }

            questManager.PlayerGetOutVehicleAction(playerTransform.position);

            isStopped = true;
            status = null;
            presenterInstance = null;
            ikController = null;
        }

        #endregion
    }
}
