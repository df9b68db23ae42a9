/*
 * Runs the player while in water as an injected singleton. Play sets up the shared player
 * presenter for swimming: override animator, swimming camera, no gravity, yaw-only rotation and a
 * frictionless collider. It also initialises a SwimingController, subscribes to input and stat
 * events, and starts the swim sound; Stop undoes most of this. The input handlers only buffer
 * values into fields. ProcessUpdate turns those fields and the camera rotation into a
 * SwimMovementInput, moves the body, then classifies the water position and may hand control to
 * the default actor. ProcessFixedUpdate spends stamina or applies damage. PostResolved creates the
 * controller, so it must run before Play.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.Input;
using Brarorix.Top.Common.Stats;
using Brarorix.Top.Global.Sound;
using Brarorix.Top.Global.Stats;
using Brarorix.Top.Global.VFX;
using Brarorix.Top.Mission.Actor.DefaultActor;
using Brarorix.Top.Mission.Actor.RagdollActor;
using Brarorix.Top.Mission.Camera;
using Brarorix.Top.Mission.Camera.Behaviour;
using Brarorix.Top.Mission.DefaultUI;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using Brarorix.Top.Mission.WaterManager;
using UnityEngine;

namespace Brarorix.Top.Mission.Actor.SwimmingActor
{
    [Singleton]
    public class SwimmingPlayerActor : MonoBehaviour, ISwimmingPlayerActor, IIKReactable
    {
        private const float lowInputMultiplier = 4f;
        private const float swimSoundLength = 0.5f;
        [SerializeField] private AnimatorOverrideController animatorController;
        [SerializeField] private PhysicMaterial highFrictionMaterial;
        [SerializeField] private PhysicMaterial zeroFrictionMaterial;
        /// <summary>
        /// Damage per second once stamina for plain swimming runs out; ProcessStamina scales it by
        /// the frame time.
        /// </summary>
        [SerializeField] private float zeroStaminaDamage = 5f;
        
        [Inject] private ICurrentActorProcessor currentActorProcessor;
        [Inject] private ICameraManager cameraManager;
        [Inject] private IPlayerManager playerManager;
        [Inject] private IInputManager inputManager;
        [Inject] private IWaterManager waterManager;
        [Inject] private IDefaultPlayerActor defaultPlayerActor;
        [Inject] private IRagdollPlayerActor ragdollPlayerActor;
        [Inject] private IDefaultView defaultView;
        [Inject] private IVFXManager vfxManager;
        [Inject] private IStatsManager statsManager;
        [Inject] private ISoundManager soundManager;

        private Vector2 keyInput;
        private float diveInput;
        /// <summary>
        /// Set by the sprint input and cleared by ProcessStamina when stamina for fast swimming is
        /// short. It both forces full forward input and picks which stamina cost applies.
        /// </summary>
        private bool spintInput;
        private bool interactInput;
        private const float interactionTime = 0.2f;
        private const float SwimmingEffectHeightOffset = 0.15f;
        /// <summary>
        /// Countdown in seconds after an interact event; when it reaches zero, interactInput is
        /// cleared.
        /// </summary>
        private float currentTime;
        private float addSwimmingSpeed;

        private readonly SimpleDirectedVFXParameters hitVFXParams = new SimpleDirectedVFXParameters();
        private readonly SimpleDirectedVFXParameters swimVFXParameters = new SimpleDirectedVFXParameters();
            
        private IPlayerPresenter playerPresenter;
        private SwimingController swimingController;
        /// <summary>
        /// Written by ProcessWater after the move, so MoveProcess sees the previous frame's
        /// classification; ProcessStamina also reads it.
        /// </summary>
        private WaterManager.WaterInteractionType currentInteractType;
        /// <summary>
        /// -1 means no swim sound is playing.
        /// </summary>
        private int swimSoundID = -1;
        
        private bool isStopped;

        public void Play()
        {
            // Clears input held from an earlier session, so the first frame doesn't act on stale
            // keys.
            ResetInputs();

            currentActorProcessor.ProcessNewActor(this);
            isStopped = false;
            
            playerPresenter = playerManager.GetPlayerPresenter<ComplexPlayerPresenter>();
            playerPresenter.SetAnimatorController(animatorController);
            playerPresenter.ResetCameraFollowTarget(false);
            cameraManager.SetMode(CameraBehaviourNames.SwimmingCameraName, false);
            playerPresenter.GetRigidbody().useGravity = false;
            // Only yaw stays free, which matches the controller turning the transform around Y.
            playerPresenter.GetRigidbody().constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
            // A frictionless collider keeps contact with the seabed or walls from dragging on the
            // velocity that the controller sets each frame.
            playerPresenter.GetMainCollider().material = zeroFrictionMaterial;

            // The controller captures these references here, and the ocean level sets its dive
            // ceiling.
            swimingController.Init(playerPresenter.GetRigidbody(), playerPresenter.GetTransform(),
                playerPresenter.GetAnimator(), waterManager.GetWorldOceanLevel());

            inputManager.SubscribeToInputEvent(InputType.HorizontalMove, UpdateXInput);
            inputManager.SubscribeToInputEvent(InputType.VerticalMove, UprateYInput);
            inputManager.SubscribeToInputEvent(InputType.Dive, UpdateDiveInput, false);
            inputManager.SubscribeToInputEvent(InputType.Sprint, UpdateSpintInput);
            inputManager.SubscribeToInputEvent(InputType.Interact, InteractInput, false);
            defaultView.Open();
            defaultView.ChangeRightContollPanel(RightControllPanelType.Swimming);
            defaultView.ToggleCrosshair(false);

            // Reads the swimming-speed stat now; later changes arrive through OnStatsRecalculate.
            addSwimmingSpeed = statsManager.GetStatValue(StatTypes.SwimmingSpeed);
            swimingController.SetAdditionalSpeed(addSwimmingSpeed);
            statsManager.AddListener<StatsRecalculateEvent>(OnStatsRecalculate, EventContextType.Scene);

            // The returned ID is kept for the per-frame pitch changes and for stopping the sound
            // in Stop.
            swimSoundID = soundManager.Play("Player/Swim", playerPresenter.GetTransform(), 1f);
        }

        public void Stop()
        {
            // Effects are turned off first, so no splash or underwater effect is left over after
            // leaving the water.
            vfxManager.StopEffect(swimVFXParameters);
            waterManager.ToggleUnderwaterEffect(false);
            swimingController.DeInit();
            // These remove the same handlers that Play added, so a later Play doesn't subscribe
            // them twice.
            inputManager.UnsubscribeFromInputEvent(InputType.HorizontalMove, UpdateXInput);
            inputManager.UnsubscribeFromInputEvent(InputType.VerticalMove, UprateYInput);
            inputManager.UnsubscribeFromInputEvent(InputType.Dive, UpdateDiveInput);
            inputManager.UnsubscribeFromInputEvent(InputType.Sprint, UpdateSpintInput);
            inputManager.UnsubscribeFromInputEvent(InputType.Interact, InteractInput);
            
            statsManager.RemoveListener<StatsRecalculateEvent>(OnStatsRecalculate, EventContextType.Scene);

            // Gravity and the high-friction material are restored for the actor that takes over.
            playerPresenter.GetRigidbody().useGravity = true;
            playerPresenter.GetMainCollider().material = highFrictionMaterial;

            isStopped = true;
            
            soundManager.Stop(swimSoundID);
            swimSoundID = -1;
        }
        
        public bool IsStopped()
        {
            return isStopped;
        }

        public void ProcessUpdate()
        {
            // Sprinting overrides the vertical key with full forward, so sprint always swims
            // forward whatever that key says.
            var movementInput = new SwimMovementInput
            {
                ForwardInput = spintInput ? 1 : keyInput.y,
                SideInput = keyInput.x,
                LookDirection = cameraManager.GetGameCameraRotation() * Vector3.forward,
                DiveInput = diveInput,
                SprintInput = spintInput
            };
            
            
            // The countdown runs only while positive, so interactInput stays false until the next
            // interact event restarts it.
            if (currentTime > 0)
            {
                currentTime -= Time.deltaTime;
                if (currentTime <= 0)
                {
                    interactInput = false;
                }
            }
         
           

            // Movement runs before ProcessWater, which may stop this actor in the same frame.
            swimingController.MoveProcess(movementInput,currentInteractType);
            ProcessWater();
            UpdateSwimSound(movementInput.ForwardInput, movementInput.SideInput);
        }

        private void UpdateSwimSound(float forward, float strafe)
        {
            // Pitch is twice the larger of the raw inputs, clamped to 0.9..1.1. Example: forward
            // 0.5 gives 1.0. Pure left strafe gives max(0, -1) = 0, which clamps to 0.9.
            float pitch = Mathf.Clamp(2f * Mathf.Max(forward, strafe), 0.9f, 1.1f);
            soundManager.SetPitch(swimSoundID, pitch);
        }

        public void ProcessFixedUpdate()
        {
            ProcessStamina();
        }

        public void ProcessLateUpdate()
        {
        }

        public void HandleInteractEvent(IInteractEvent interactEvent)
        {
        }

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
            return Vector3.zero;
        }

        public void PlayerHit(float damage, DamageType damageType, Vector3 hitPos, Vector3 hitDir)
        {
            // Simple, Slice, Energy and Water fall through to the same return with no effect. Only
            // Bullet plays a blood effect, and the damage value is not applied here.
            switch (damageType)
            {
                case DamageType.Simple:

                case DamageType.Slice:

                case DamageType.Energy:

                case DamageType.Water:

                    return;
                case DamageType.Bullet:
                    hitVFXParams.Set("Hit/Blood");
                    // The effect faces back along the incoming hit direction.
                    hitVFXParams.Set(hitPos, -hitDir);
                    vfxManager.PlayEffect(hitVFXParams);
                    break;
            }
        }

        public void PlayerExplode(Vector3 explosionDirection, DamageType damageType, float force,
            ForceMode applyForceMode)
        {
        }

        public void PlayerDie()
        {
            // Swimming state is torn down first, so gravity, friction and input handlers are
            // restored before the ragdoll starts.
            Stop();
            ragdollPlayerActor.Play();
        }

        public void PlayerResurrect()
        {
        }

        public void ProcessPlayerAnimatorIK(int layerIndex)
        {
        }

        public void OnPlayerCollisionEnter(int ownerID, int otherID, Collision collision)
        {
        }


        /// <summary>
        /// Creates the controller and assigns the swim effect name once; Play and ProcessUpdate
        /// rely on the controller existing.
        /// </summary>
        public void PostResolved()
        {
            swimingController = new SwimingController();
            swimVFXParameters.Set("Other/Swim");
        }

        public bool IsCarIDPlayer(int ID)
        {
            return false;
        }


        public bool IsCanShoot()
        {
            return false;
        }

        public bool IsCanRegenStamina()
        {
            return false;
        }

        public bool IsPlayerCarDrive()
        {
            return false;
        }

        public bool TeleportPlayer(Vector3 pos, Quaternion rot)
        {
            
            // playerPresenter is only set by Play, so teleporting before the first Play returns
            // false.
            if (playerPresenter != null)
            {
                var transf = playerPresenter.GetTransform();
                transf.position = pos;
                transf.rotation = rot;
            
                return true;
            }

            return false;
        }

        #region private methods

        private void ProcessWater()
        {
            var playerPosition = playerPresenter.GetTransform().position;
            // waterLevel is the surface height that the manager gives for this position, used
            // below for the splash and the exit check.
            currentInteractType = waterManager.GetWaterInteractionType(playerPosition, out var waterLevel);

            // The underwater effect follows the current classification every frame.
            waterManager.ToggleUnderwaterEffect(currentInteractType == WaterManager.WaterInteractionType.Underwater);

            if (currentInteractType == WaterManager.WaterInteractionType.Swiming)
            {
                var vfxPosition = playerPosition;
                // The splash sits 0.15 above the surface at the player's horizontal position
                // rather than at the body's height.
                vfxPosition.y = waterLevel + SwimmingEffectHeightOffset;
                swimVFXParameters.Set(vfxPosition, Vector3.forward);
                vfxManager.PlayEffect(swimVFXParameters);
            }
            else
            {
                vfxManager.StopEffect(swimVFXParameters);
            }
            
            // && binds tighter than ||, so leaving needs either Walking at a height of at least
            // 0.4 of the water level, or no water at all. Example: with waterLevel 10, walking at
            // y = 5 passes because 5 >= 4, while y = 3 keeps swimming.
            if (currentInteractType == WaterManager.WaterInteractionType.Walking && playerPosition.y >= waterLevel * 0.4f
                || currentInteractType == WaterManager.WaterInteractionType.None)
            {
                // Stop runs before the default actor's Play so the swimming setup is undone first.
                Stop();
                defaultPlayerActor.Play();
            }
        }

        private void ProcessStamina()
        {
            // Sprinting on or above the surface costs fast-swimming stamina; underwater, sprint
            // never uses this cost.
            if (spintInput && currentInteractType != WaterManager.WaterInteractionType.Underwater)
            {
                if (playerManager.IsEnoughStaminaForAction(StaminaActionType.FastSwimming))
                {
                    playerManager.ConfirmStaminaAction(StaminaActionType.FastSwimming);
                }
                else
                {
                    // When the sprint can't be paid for, it is cancelled, so the block below
                    // charges plain swimming in the same step instead.
                    spintInput = false;
                }
            }

            // Exactly one of the two costs is charged each step, except when fast swimming is
            // paid. Underwater always pays the plain cost.
            if (!spintInput || currentInteractType == WaterManager.WaterInteractionType.Underwater)
            {
                if (playerManager.IsEnoughStaminaForAction(StaminaActionType.Swimming))
                {
                    playerManager.ConfirmStaminaAction(StaminaActionType.Swimming);
                }
                else
                {
                    // From FixedUpdate, deltaTime is the fixed step. With 5 damage and a step of
                    // 0.02, each step deals 0.1, which adds up to 5 per second.
                    playerManager.Hit(playerManager.GetPlayerID(), -1, zeroStaminaDamage * Time.deltaTime,
                        DamageType.Simple, Vector3.zero,Vector3.zero);
                }
            }
        }

        private void OnStatsRecalculate (StatsRecalculateEventParametrs statsEvent)
        {
            addSwimmingSpeed = statsManager.GetStatValue(StatTypes.SwimmingSpeed);
            swimingController.SetAdditionalSpeed(addSwimmingSpeed);
        }
        
        private void InteractInput(float value)
        {
            // Only an exact 1 counts as pressed; the timer restarts on every event, whether it is
            // a press or a release.
            interactInput = value == 1f;
            currentTime = interactionTime;
        }
        
        private void UprateYInput(float value)
        {
            keyInput.y = value;
            // Values under 0.01 in magnitude snap to zero, so tiny axis noise neither moves nor
            // turns the body.
            if (Mathf.Abs(keyInput.y) < 0.01f) keyInput.y = 0f;
        }

        private void UpdateXInput(float value)
        {
            keyInput.x = value;
            if (Mathf.Abs(keyInput.x) < 0.01f) keyInput.x = 0f;
        }

        private void UpdateSpintInput(float value)
        {
            // Only an exact 1 counts as sprinting; any other value clears it.
            spintInput = value == 1f;
        }

        private void UpdateDiveInput(float value)
        {
            // Dive is stored raw with no dead zone and goes straight into the vertical speed.
            diveInput = value;
        }
        private void ResetInputs()
        {
            interactInput = false;
            keyInput = Vector2.zero;
            diveInput = 0f;
            spintInput = false;
        }
        #endregion
    }
}
