using System;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Global.TimeTracking;
using Brarorix.Top.Mission.Actor.DefaultActor;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using UnityEngine;

namespace Brarorix.Top.Mission.Actor
{
    /// <summary>
    /// Holds the actor that controls the player and drives it from Unity's Update, FixedUpdate and
    /// LateUpdate. Everything else asked of the player's state (hits, map pose, vehicle, shooting,
    /// teleport) is passed on to that actor. The mission starts with the default actor.
    /// </summary>
    [Singleton]
    public class CurrentActorProcessor : MonoBehaviour, ICurrentActorProcessor
    {
        [Inject] private IPlayerManager playerManager;
        [Inject] private IGameplayTrackingManager gameplayTrackingManager;
        [Inject] private IDefaultPlayerActor defaultPlayerActor;

        private readonly EventController<PlayerActorChangeEvent, PlayerActorEventParametrs> eventController =
            new EventController<PlayerActorChangeEvent, PlayerActorEventParametrs>();

        private IPlayerActor currentActor;

        /// <summary>
        /// The new actor becomes current before anything else is told, so calls made while the
        /// change event is handled already reach it.
        /// </summary>
        public void ProcessNewActor(IPlayerActor actor)
        {
            currentActor = actor;
            gameplayTrackingManager.ActiveActor(actor);

            var presenter = playerManager.GetCurrentPlayerPresenter();
            if (presenter != null)
            {
                presenter.SetIKReactable(this);
            }

            eventController.RaiseEvent<PlayerActorChangeEvent>(new PlayerActorEventParametrs
            {
                Actor = actor
            });
        }

        public void AddListener<TA>(Action<PlayerActorEventParametrs> action,
            EventContextType eventContextType = EventContextType.Scene) where TA : PlayerActorChangeEvent
        {
            eventController.AddListener<TA>(action, eventContextType);
        }

        public void RemoveListener<TR>(Action<PlayerActorEventParametrs> action,
            EventContextType eventContextType = EventContextType.Scene) where TR : PlayerActorChangeEvent
        {
            eventController.RemoveListener<TR>(action, eventContextType);
        }

        public void HandleInteractEvent(IInteractEvent interactEvent)
        {
            currentActor?.HandleInteractEvent(interactEvent);
        }

        /// <summary>
        /// Before the first actor plays, the map shows the current presenter where it stands.
        /// </summary>
        public Vector3 GetPositionForMap()
        {
            if (currentActor != null)
            {
                return currentActor.GetPositionForMap();
            }

            return playerManager.GetCurrentPlayerPresenter().GetTransform().position;
        }

        public Quaternion GetRotationForMap()
        {
            if (currentActor != null)
            {
                return currentActor.GetRotationForMap();
            }

            return playerManager.GetCurrentPlayerPresenter().GetTransform().rotation;
        }

        public Vector3 GetNPCTargetOffset()
        {
            return currentActor != null ? currentActor.GetNPCTargetOffset() : Vector3.zero;
        }

        public bool IsCarIDPlayer(int ID)
        {
            return currentActor != null && currentActor.IsCarIDPlayer(ID);
        }

        /// <summary>
        /// True when the current actor holds a vehicle; the out parameter is null otherwise.
        /// </summary>
        public bool IsCurrentActorHasVehicle(out IPlayerActorWithVehicle playerActorWithVehicle)
        {
            playerActorWithVehicle = currentActor as IPlayerActorWithVehicle;
            return playerActorWithVehicle != null;
        }

        public bool IsPlayerCarDrive()
        {
            return currentActor != null && currentActor.IsPlayerCarDrive();
        }

        public bool CurrentActorCanShoot()
        {
            return currentActor != null && currentActor.IsCanShoot();
        }

        public bool CurrentActorCanRegenStamina()
        {
            return currentActor != null && currentActor.IsCanRegenStamina();
        }

        public void PlayerEnterInCollision(int ownerID, int otherID, Collision collision)
        {
            currentActor?.OnPlayerCollisionEnter(ownerID, otherID, collision);
        }

        public bool TeleportPlayer(Vector3 pos, Quaternion rot)
        {
            return currentActor != null && currentActor.TeleportPlayer(pos, rot);
        }

        public void PlayerHit(float damage, DamageType damageType, Vector3 hitPos, Vector3 hitDir)
        {
            currentActor?.PlayerHit(damage, damageType, hitPos, hitDir);
        }

        public void PlayerExplode(Vector3 explosionDirection, DamageType damageType, float force,
            ForceMode applyForceMode)
        {
            currentActor?.PlayerExplode(explosionDirection, damageType, force, applyForceMode);
        }

        public void PlayerDie()
        {
            currentActor?.PlayerDie();
        }

        public void PlayerResurrect()
        {
            currentActor?.PlayerResurrect();
        }

        /// <summary>
        /// The presenter's IK pass goes to whichever actor is current at that moment.
        /// </summary>
        public void ProcessPlayerAnimatorIK(int layerIndex)
        {
            currentActor?.ProcessPlayerAnimatorIK(layerIndex);
        }

        /// <summary>
        /// Runs once every bean of the scene is resolved (the camera among them), so the default
        /// actor can set the camera mode and take the presenter. Presenters that become current
        /// later (ragdoll, back to complex) get their IK pass routed here as well.
        /// </summary>
        private void Start()
        {
            playerManager.AddListener<PlayerPresenterChangeEvent>(OnPresenterChange);
            defaultPlayerActor.Play();
        }

        private void Update()
        {
            currentActor?.ProcessUpdate();
        }

        private void FixedUpdate()
        {
            currentActor?.ProcessFixedUpdate();
        }

        private void LateUpdate()
        {
            currentActor?.ProcessLateUpdate();
        }

        private void OnPresenterChange(PlayerEventParametrs parametrs)
        {
            var presenter = parametrs.PresenterParametrs.NewPresenter;
            if (presenter != null)
            {
                presenter.SetIKReactable(this);
            }
        }
    }
}
