/*
 * Drives the player while falling freely. Play registers this actor as current, subscribes to
 * horizontal and vertical move input, sets the free-fall animator and camera, and starts the
 * movement controller on the presenter's rigidbody, transform, collider and animator. Each fixed
 * step passes the latest input and the camera's forward direction to the movement controller.
 * Touching ground turns the fall speed into a hit and hands control to the ragdoll actor, and
 * entering water hands it to the swimming actor. Hard collisions, explosions and death also go to
 * the ragdoll actor, and each hand-off calls Stop first, which shuts down movement and input and
 * sets the flag IsStopped reports.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Input;
using Brarorix.Top.Mission.Actor.DefaultActor;
using Brarorix.Top.Mission.Actor.RagdollActor;
using Brarorix.Top.Mission.Actor.SwimmingActor;
using Brarorix.Top.Mission.Camera;
using Brarorix.Top.Mission.Camera.Behaviour;
using Brarorix.Top.Mission.Common;
using Brarorix.Top.Mission.DefaultUI;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.UniversalDialing;
using HitReceiver = Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using Brarorix.Top.Mission.WaterManager;
using UnityEngine;

namespace Brarorix.Top.Mission.Actor.FreeFallActor
{
    [Singleton]
    [PostResolveDependency(typeof(IPlayerManager))]
    public class FreeFallPlayerActor : MonoBehaviour, IFreeFallPlayerActor
    {
        /// <summary>
        /// Collision speed, taken from Collision.relativeVelocity, at or above which a collision
        /// ends free fall; for example a speed of 20 gives a hit force of 40.
        /// </summary>
        private const float MinVelocityToRagdoll = 15f;
        [Inject]
        private IPlayerManager playerManager;
        [Inject]
        private IWaterManager waterManager;
        [Inject]
        private ICurrentActorProcessor currentActorProcessor;
        [Inject]
        private IInputManager inputManager;
        [Inject]
        private ICameraManager cameraManager;
        [Inject]
        private ISwimmingPlayerActor swimingPlayerActor;
        [Inject]
        private IRagdollPlayerActor ragdollPlayerActor;
        [Inject]
        private Global.VFX.IVFXManager vfxManager;
        [Inject]
        private Global.Sound.ISoundManager soundManager;
        [Inject]
        private IDefaultView defaultView;

        [SerializeField]
        private RuntimeAnimatorController animatorController;

        /// <summary>
        /// Created once in PostResolved and reused: Init in Play and DeInit in Stop bracket each
        /// free-fall session.
        /// </summary>
        private FreeFallMovementController movementController;
        /// <summary>
        /// Assigned in Play, so ProcessFixedUpdate, ProcessWater and the map getters must not run
        /// before Play.
        /// </summary>
        private IPlayerPresenter playerPresenter;

        /// <summary>
        /// x holds the horizontal input and y the vertical input, each set to zero when its
        /// magnitude is below 0.01.
        /// </summary>
        private Vector2 keyInput;
        /// <summary>
        /// Set to false by Play and to true by Stop; the update loop reads it through IsStopped to
        /// know this actor has handed off.
        /// </summary>
        private bool isStopped;

        public void PostResolved()
        {
            // Built here rather than in Play because it needs the grounded layer mask from
            // playerManager; Play and Stop both use this instance.
            movementController =
                new FreeFallMovementController(playerManager.GetGroundedLayerMask());
        }

        /// <summary>
        /// One shared parameters object; every hit overwrites its effect name, position and
        /// direction before PlayEffect, so hits never see stale values.
        /// </summary>
        private readonly Global.VFX.SimpleDirectedVFXParameters hitVFXParams =
            new Global.VFX.SimpleDirectedVFXParameters();

        #region Player events

        /// <summary>
        /// Plays only visual and sound feedback, and damage is ignored. Blunt and Slice give the
        /// same blood effect and melee sound, Bullet swaps in the bullet sound, and the effect
        /// points opposite to hitDir.
        /// </summary>
        public void PlayerHit(float damage, HitReceiver.DamageType damageType, Vector3 hitPos, Vector3 hitDir)
        {
            switch (damageType)
            {
                case HitReceiver.DamageType.Blunt:
                    {
                        hitVFXParams.Set("Hit/Blood");
                        hitVFXParams.Set(hitPos, -hitDir);
                        vfxManager.PlayEffect(hitVFXParams);
                        soundManager.Play("Hit/Melee/Body", hitPos);
                        break;
                    }
                case HitReceiver.DamageType.Slice:
                    {
                        hitVFXParams.Set("Hit/Blood");
                        hitVFXParams.Set(hitPos, -hitDir);
                        vfxManager.PlayEffect(hitVFXParams);
                        soundManager.Play("Hit/Melee/Body", hitPos);
                        break;
                    }
                case HitReceiver.DamageType.Bullet:
                    {
                        hitVFXParams.Set("Hit/Blood");
                        hitVFXParams.Set(hitPos, -hitDir);
                        vfxManager.PlayEffect(hitVFXParams);
                        soundManager.Play("Hit/Bullet/Body", hitPos);
                        break;
                    }
                // These types play nothing, including Simple, the type this actor passes to
                // playerManager.Hit on landing and on hard collisions.
                case HitReceiver.DamageType.Simple:
                case HitReceiver.DamageType.Water:
                case HitReceiver.DamageType.Energy:
                    break;


            }
        }

        /// <summary>
        /// Stop releases input and movement, the ragdoll actor is started, and the explosion
        /// parameters are then forwarded to it unchanged.
        /// </summary>
        public void PlayerExplode(Vector3 explosionDirection, HitReceiver.DamageType damageType, float force,
            ForceMode applyForceMode)
        {
            Stop();
            ragdollPlayerActor.Play();
            ragdollPlayerActor.PlayerExplode(explosionDirection, damageType, force, applyForceMode);
        }


        /// <summary>
        /// Same hand-off as an explosion but with no force, so the ragdoll starts from its current
        /// state.
        /// </summary>
        public void PlayerDie()
        {
            Stop();
            ragdollPlayerActor.Play();
        }

        public void PlayerResurrect()
        {
        }

        

        public void ProcessPlayerAnimatorIK(int layerIndex)
        {
        }

        /// <summary>
        /// The presenter must be fetched before the animator and movement controller are set up.
        /// The two subscriptions use the same method groups that Stop unsubscribes, so they pair up
        /// exactly.
        /// </summary>
        public void Play()
        {
            currentActorProcessor.ProcessNewActor(this);
            isStopped = false;
            inputManager.SubscribeToInputEvent(InputType.HorizontalMove, UpdateXInput);
            inputManager.SubscribeToInputEvent(InputType.VerticalMove, UprateYInput);
            playerPresenter = playerManager.GetPlayerPresenter<ComplexPlayerPresenter>();
            playerPresenter.SetAnimatorController(animatorController);
            movementController.Init(playerPresenter.GetRigidbody(), playerPresenter.GetTransform(),
                playerPresenter.GetMainCollider(), playerPresenter.GetAnimator());
            // Camera position is not interpolated, so the view jumps straight to the free-fall
            // camera.
            cameraManager.SetMode(CameraBehaviourNames.FreeFallCameraName, IsInterpolateCameraPosition: false);
            defaultView.ChangeRightContollPanel(RightControllPanelType.Ragdoll);
        }
        

        public bool IsStopped()
        {
            return isStopped;
        }

        public void ProcessUpdate()
        {
        }

        /// <summary>
        /// The vertical speed is read before MoveProcess, so OnLanding gets the speed from before
        /// this step's movement.
        /// </summary>
        public void ProcessFixedUpdate()
        {
            float previousY = playerPresenter.GetRigidbody().velocity.y;
            cameraManager.SetConfig("Default");
            // Rotating world forward by the camera rotation makes forward input follow where the
            // camera faces.
            var input = new FreeFallMovementInput()
            {
                ForwardInput = keyInput.y,
                SideInput = keyInput.x,
                LookDirection = cameraManager.GetGameCameraRotation()* Vector3.forward
            };
            movementController.MoveProcess(input);
            // The ground check comes before water, and the early return keeps ProcessWater from
            // calling Stop a second time after the landing hand-off.
            if (movementController.IsOnGround())
            {
                OnLanding(previousY);
                return;
            }
            ProcessWater();

        }

        public void ProcessLateUpdate()
        {
        }

        public void HandleInteractEvent(IInteractEvent interactEvent)
        {
        }

        public void OnPlayerCollisionEnter(int ownerID, int otherID, Collision collision)
        {
            // Slower collisions are ignored. For example, a relative speed of 15 gives a force of
            // 30, applied as a Simple downward hit with source -1 before switching to the ragdoll.
            if (collision.relativeVelocity.magnitude >= MinVelocityToRagdoll)
            {
                float explosionForce = collision.relativeVelocity.magnitude * 2;
                playerManager.Hit(playerManager.GetPlayerID(), -1, explosionForce, HitReceiver.DamageType.Simple, playerManager.GetPlayerPosition(), Vector3.down);
                Stop();
                ragdollPlayerActor.Play();
            }
        }

        /// <summary>
        /// Position and rotation for the map come straight from the presenter's transform, so both
        /// need Play to have run.
        /// </summary>
        public Vector3 GetPositionForMap()
        {
            return playerPresenter.GetTransform().position;
        }

        public Quaternion GetRotationForMap()
        {
            return playerPresenter.GetTransform().rotation;
        }

        public Vector3 GetNPCTargetOffset()
        {
            // Fixed one-unit upward offset, whatever the player's pose.
            return Vector3.up;
        }

        #endregion

        /// <summary>
        /// Fixed answers while falling: no vehicle, no shooting, and stamina may regenerate.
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

        private void ProcessWater()
        {
            WaterInteractionType interactionType =
                   waterManager.GetWaterInteractionType(playerPresenter.GetTransform().position);
            // Only Swiming and Underwater switch to swimming; any other interaction type keeps the
            // player falling.
            if (interactionType == WaterInteractionType.Swiming || interactionType == WaterInteractionType.Underwater)
            {
                Stop();
                swimingPlayerActor.Play();
            }
        }

        private void OnLanding(float yVelocity)
        {
            // Falling speed is negative, so negating it gives a positive force. For example, -12
            // becomes 24, while zero or upward speed gives zero or a negative force.
            float explosionForce = -yVelocity * 2;
            playerManager.Hit(playerManager.GetPlayerID(), -1, explosionForce, HitReceiver.DamageType.Simple, playerManager.GetPlayerPosition(), Vector3.down);
            Stop();
            ragdollPlayerActor.Play();
        }

        private void UprateYInput(float value)
        {
            keyInput.y = value;
            // Values under 0.01 in magnitude are snapped to zero so tiny stick noise does not move
            // the player; the same rule applies to x below.
            if (Mathf.Abs(keyInput.y) < 0.01f)
            {
                keyInput.y = 0;
            }
        }

        private void UpdateXInput(float value)
        {
            keyInput.x = value;
            if (Mathf.Abs(keyInput.x) < 0.01f)
            {
                keyInput.x = 0;
            }
        }

        /// <summary>
        /// keyInput is not cleared here, so the last input values stay until new input events
        /// arrive after the next Play.
        /// </summary>
        private void Stop()
        {
            movementController.DeInit();
            inputManager.UnsubscribeFromInputEvent(InputType.HorizontalMove, UpdateXInput);
            inputManager.UnsubscribeFromInputEvent(InputType.VerticalMove, UprateYInput);
            isStopped = true;
        }

        public bool TeleportPlayer(Vector3 pos, Quaternion rot)
        {
            // Teleporting is not supported in free fall; false is returned and nothing moves.
            return false;
        }
    }
}
