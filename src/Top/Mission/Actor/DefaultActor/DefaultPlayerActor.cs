/*
 * Plays the player on foot once another actor or the processor calls Play, which makes it the
 * current actor, takes the complex presenter, sets up the camera, colliders and controllers, and
 * subscribes to input and weapon changes. While active, ProcessUpdate keeps the ranged-weapon IK
 * and checks for water and free fall, and ProcessFixedUpdate either runs a melee move or plain
 * movement from the latest input. Every hand-over, whether to swimming, free fall, ragdoll (hard
 * collision, explosion, death) or go-to-car (interact near a vehicle), first calls Stop, which
 * undoes the subscriptions and controllers, and then plays the next actor. The isStopped flag
 * gates every per-frame and reacting method, so calls that arrive after a hand-over do nothing.
 */
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.Input;
using Brarorix.Top.Common.Weapon;
using Brarorix.Top.Global.Sound;
using Brarorix.Top.Global.VFX;
using Brarorix.Top.Mission.Actor.FreeFallActor;
using Brarorix.Top.Mission.Actor.RagdollActor;
using Brarorix.Top.Mission.Actor.SwimmingActor;
using Brarorix.Top.Mission.Camera;
using Brarorix.Top.Mission.Camera.Behaviour;
using Brarorix.Top.Mission.DefaultUI;
using Brarorix.Top.Mission.Inventory;
using Brarorix.Top.Mission.NPC;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.UniversalDialing;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using Brarorix.Top.Mission.Vehicle;
using Brarorix.Top.Mission.Vehicle.Car.Actor.GoToCarPlayerActor;
using Brarorix.Top.Mission.WaterManager;
using UnityEngine;

namespace Brarorix.Top.Mission.Actor.DefaultActor
{
    /// <summary>
    /// The player on foot. Moves the complex presenter from the input, fights with a melee weapon
    /// while aiming, keeps the weapon IK for a ranged one, and hands over to the free-fall,
    /// swimming, ragdoll and go-to-car actors.
    /// </summary>
    [Singleton]
    [PostResolveDependency(typeof(IPlayerManager))]
    public class DefaultPlayerActor : MonoBehaviour, IDefaultPlayerActor, IPostResolved
    {
        /// <summary>
        /// Relative collision speed at or above which a hit knocks the player into the ragdoll.
        /// </summary>
        private const float MinVelocityToRagdoll = 10f;
        /// <summary>
        /// Free space below the feet from which a fall becomes a free fall.
        /// </summary>
        private const float MinFreeFallHeight = 25f;
        /// <summary>
        /// Axis values with a magnitude below this are treated as zero: 0.005 becomes 0, while 0.02
        /// is kept.
        /// </summary>
        private const float InputThreshold = 0.01f;
        /// <summary>
        /// Animator bool that is true only while the weapon is ranged.
        /// </summary>
        private const string HasWeaponAnimationStateName = "HasWeapon";

        [SerializeField] private AnimatorOverrideController animatorController;
        [SerializeField] private PhysicMaterial highFrictionMaterial;
        [SerializeField] private PhysicMaterial zeroFrictionMaterial;

        [Inject] private InjectroContext context;
        [Inject] private ICurrentActorProcessor currentActorProcessor;
        [Inject] private IPlayerManager playerManager;
        [Inject] private IInputManager inputManager;
        [Inject] private ICameraManager cameraManager;
        [Inject] private IInventoryManager inventoryManager;
        [Inject] private IMeleeTargetManager meleeTargetManager;
        [Inject] private IUniversalDialer universalDialer;
        [Inject] private IVehicleManager[] vehicleManagers;
        [Inject] private IWaterManager waterManager;
        [Inject] private IFreeFallPlayerActor freeFallPlayerActor;
        [Inject] private ISwimmingPlayerActor swimmingPlayerActor;
        [Inject] private IRagdollPlayerActor ragdollPlayerActor;
        [Inject] private IGoToCarPlayerActor goToCarPlayerActor;
        [Inject] private IDefaultView defaultView;
        [Inject] private IDefaultUIController defaultUIController;
        [Inject] private IVFXManager vfxManager;
        [Inject] private ISoundManager soundManager;

        private readonly SimpleDirectedVFXParameters hitVFXParams = new SimpleDirectedVFXParameters();
        /// <summary>
        /// Reused on each Play and cleared first, so the presenter fills it without a new list.
        /// </summary>
        private List<Collider> playerColliders = new List<Collider>();

        private PlayerMovementController movementController;
        private PlayerFightController fightController;
        private DefaultPlayerActorIKController ikController;
        private ComplexPlayerPresenter playerPresenter;
        private LayerMask groundedLayerMask;

        private IWeapon currentWeapon;
        private Vector2 keyInput;
        private bool aimInput;
        private bool jumpInput;
        private bool sprintInput;
        /// <summary>
        /// The value -1 means no vehicle is near; any other value is the ID that Interact will try
        /// to enter.
        /// </summary>
        private int nearVehicleID = -1;
        /// <summary>
        /// Starts stopped, so update and collision calls before the first Play are ignored.
        /// </summary>
        private bool isStopped = true;

        /// <summary>
        /// Builds the controllers once; Play binds them to the presenter's parts each time the
        /// actor starts.
        /// </summary>
        public void PostResolved()
        {
            groundedLayerMask = playerManager.GetGroundedLayerMask();
            movementController = new PlayerMovementController(playerManager, highFrictionMaterial,
                zeroFrictionMaterial, groundedLayerMask, soundManager);
            fightController = new PlayerFightController(meleeTargetManager, universalDialer, groundedLayerMask,
                soundManager);
            ikController = new DefaultPlayerActorIKController(context);
        }

        public void Play()
        {
            ResetInputs();
            // Becomes the current actor before anything else is set up, so the processor's IK
            // routing and the change listeners already see this actor.
            currentActorProcessor.ProcessNewActor(this);
            isStopped = false;

            // Fetched again on each Play, because earlier actors may have switched the presenter
            // in between.
            playerPresenter = playerManager.GetPlayerPresenter<ComplexPlayerPresenter>();
            if (animatorController != null)
            {
                playerPresenter.SetAnimatorController(animatorController);
            }

            playerPresenter.ResetCameraFollowTarget(false);
            cameraManager.SetMode(CameraBehaviourNames.ThirdPersonCameraName, ThirPersonConfigType.Default, false);
            var rigidbody = playerPresenter.GetRigidbody();
            rigidbody.useGravity = true;
            rigidbody.isKinematic = false;
            // A vehicle that seated the player switched his colliders off; on foot they are on.
            playerColliders.Clear();
            // The presenter fills the list with its colliders.
            playerPresenter.GetPlayerColliders(ref playerColliders);
            for (int i = 0; i < playerColliders.Count; i++)
            {
                playerColliders[i].enabled = true;
            }

            movementController.Init(rigidbody, playerPresenter.GetTransform(), playerPresenter.GetMainCollider(),
                playerPresenter.GetAnimator());
            fightController.Init(rigidbody, playerPresenter.GetTransform(), playerPresenter.GetAnimator(),
                playerPresenter.ID, playerPresenter.GetModelHelper());
            // Starts with no nearby vehicle, matching the cleared nearVehicleID.
            fightController.SetVehicleID(-1);

            inputManager.SubscribeToInputEvent(InputType.HorizontalMove, UpdateXInput);
            inputManager.SubscribeToInputEvent(InputType.VerticalMove, UpdateYInput);
            inputManager.SubscribeToInputEvent(InputType.Aim, UpdateAimInput);
            inputManager.SubscribeToInputEvent(InputType.Jump, UpdateJumpInput);
            inputManager.SubscribeToInputEvent(InputType.Sprint, UpdateSprintInput);
            inputManager.SubscribeToInputEvent(InputType.Interact, InteractInput, false);
            inventoryManager.AddListener<ChangeCurrentWeaponEvent>(OnChangeWeapon, EventContextType.Scene);

            // Must run after playerPresenter is set, because SetWeapon writes to its animator.
            SetWeapon(inventoryManager.GetCurrentWeapon());

            defaultView.Open();
            defaultView.ChangeRightContollPanel(RightControllPanelType.Walking);
            defaultView.ToggleCrosshair(false);
            defaultUIController.ToggleInteractButton(false);
        }

        public bool IsStopped()
        {
            return isStopped;
        }

        public void ProcessUpdate()
        {
            if (isStopped)
            {
                return;
            }

            // Weapon IK only runs for a ranged weapon; it aims fully while aiming and relaxes
            // otherwise.
            if (currentWeapon is IRangeWeapon)
            {
                ikController.SetPlayerLookAtDirection(cameraManager.GetGameCameraForward());
                ikController.SetIKWeight(aimInput ? 1f : 0f);
                ikController.ProcessUpdate();
            }

            // After a hand-over to swimming this actor is stopped, so the free-fall check is
            // skipped.
            if (ProcessWater())
            {
                return;
            }

            ProcessFreeFall();
        }

        public void ProcessFixedUpdate()
        {
            if (isStopped)
            {
                return;
            }

            // The aim camera and the crosshair are used only when aiming with a ranged weapon;
            // aiming with a melee weapon attacks instead.
            var isRangeAim = aimInput && currentWeapon is IRangeWeapon;
            cameraManager.SetConfig(isRangeAim ? ThirPersonConfigType.Aim : ThirPersonConfigType.Default);
            defaultView.ToggleCrosshair(isRangeAim);

            var maxStamina = playerManager.GetPlayerMaxStamina();
            // Stamina 30 of 100 gives 0.3; a maximum of 0 gives 0 so nothing is divided by zero.
            movementController.SetStaminaAnimationState(maxStamina > 0 ? playerManager.GetPlayerStamina() / maxStamina : 0f);

            // Aiming with a melee weapon attacks: the fight controller chases and hits the nearest
            // target until the move ends.
            if (IsMeleeAttack() || fightController.IsProcessed())
            {
                fightController.MoveProcess();
                return;
            }

            // Reached only when no melee move is running, so resetting the fight controller here
            // does not cut a move short.
            fightController.Reset();
            movementController.MoveProcess(new HumanoidMovementInput
            {
                ForwardInput = keyInput.y,
                SideInput = keyInput.x,
                LookDirection = cameraManager.GetGameCameraForward(),
                JumpInput = jumpInput,
                AimInput = aimInput,
                SprintInput = sprintInput
            });
        }

        public void ProcessLateUpdate()
        {
        }

        public void HandleInteractEvent(IInteractEvent interactEvent)
        {
            switch (interactEvent)
            {
                case VehicleInTriggerEvent vehicleIn:
                    // The vehicle's manager must allow it before the car interact button appears.
                    if (IsPlayerCanGetInVehicle(vehicleIn.VehicleID))
                    {
                        nearVehicleID = vehicleIn.VehicleID;
                        fightController.SetVehicleID(nearVehicleID);
                        defaultUIController.ChangeInteractButtonType(InteractButtonType.Car);
                        defaultUIController.ToggleInteractButton(true);
                    }

                    break;
                case VehicleOutTriggerEvent vehicleOut:
                    // Leaving the trigger of another vehicle does not clear the one the player is
                    // near.
                    if (vehicleOut.VehicleID == nearVehicleID)
                    {
                        ClearNearVehicle();
                    }

                    break;
                case PlayerStartReloadEvent _:
                    if (currentWeapon is IRangeWeapon)
                    {
                        ikController.PlayerRecharge();
                    }

                    break;
                case PlayerShootEvent shootEvent:
                    if (currentWeapon is IRangeWeapon)
                    {
                        ikController.SetHitPostion(shootEvent.HitPosition);
                        ikController.PlayerShoot();
                    }

                    break;
            }
        }

        public void OnPlayerCollisionEnter(int ownerID, int otherID, Collision collision)
        {
            // A relative speed of 12 sends the player to the ragdoll; 9.9 is ignored. The stopped
            // check keeps a second collision in the same step from playing the ragdoll twice.
            if (isStopped || collision.relativeVelocity.magnitude < MinVelocityToRagdoll)
            {
                return;
            }

            Stop();
            ragdollPlayerActor.Play();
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
            return Vector3.up;
        }

        public bool IsCarIDPlayer(int ID)
        {
            // On foot the player owns no car.
            return false;
        }

        public bool IsPlayerCarDrive()
        {
            return false;
        }

        public bool IsCanShoot()
        {
            // Shooting is blocked while a melee move is running and for any weapon that is not
            // ranged.
            return !isStopped && currentWeapon is IRangeWeapon && !fightController.IsProcessed();
        }

        public bool IsCanRegenStamina()
        {
            // Stamina regenerates whenever sprint is not held.
            return !sprintInput;
        }

        public bool TeleportPlayer(Vector3 pos, Quaternion rot)
        {
            // False before the first Play, when there is no presenter to move.
            if (playerPresenter == null)
            {
                return false;
            }

            var rigidbody = playerPresenter.GetRigidbody();
            // Zeroing the velocity keeps a fall or run from carrying over to the new spot.
            rigidbody.velocity = Vector3.zero;
            playerPresenter.GetTransform().SetPositionAndRotation(pos, rot);
            // Moving the rigidbody as well as the transform keeps the physics body at the new
            // position.
            rigidbody.position = pos;
            return true;
        }

        public void PlayerHit(float damage, DamageType damageType, Vector3 hitPos, Vector3 hitDir)
        {
            // Only effects are played here; damage types other than these three play nothing.
            switch (damageType)
            {
                case DamageType.Blunt:
                case DamageType.Slice:
                    PlayHitEffect("Hit/Melee/Body", hitPos, hitDir);
                    break;
                case DamageType.Bullet:
                    PlayHitEffect("Hit/Bullet/Body", hitPos, hitDir);
                    break;
            }
        }

        public void PlayerExplode(Vector3 explosionDirection, DamageType damageType, float force,
            ForceMode applyForceMode)
        {
            // The ragdoll is made current first so it receives the explosion force.
            Stop();
            ragdollPlayerActor.Play();
            ragdollPlayerActor.PlayerExplode(explosionDirection, damageType, force, applyForceMode);
        }

        public void PlayerDie()
        {
            Stop();
            ragdollPlayerActor.Play();
        }

        public void PlayerResurrect()
        {
            // Only clears leftover velocity while this actor is active.
            if (!isStopped)
            {
                playerPresenter.GetRigidbody().velocity = Vector3.zero;
            }
        }

        public void ProcessPlayerAnimatorIK(int layerIndex)
        {
            if (!isStopped && currentWeapon is IRangeWeapon)
            {
                ikController.ProcessPlayerAnimatorIK(layerIndex);
            }
        }

        /// <summary>
        /// Releases the input, the controllers and the weapon listener before another actor plays.
        /// </summary>
        private void Stop()
        {
            // Each hand-over path calls Stop, so a second call must do nothing.
            if (isStopped)
            {
                return;
            }

            inputManager.UnsubscribeFromInputEvent(InputType.HorizontalMove, UpdateXInput);
            inputManager.UnsubscribeFromInputEvent(InputType.VerticalMove, UpdateYInput);
            inputManager.UnsubscribeFromInputEvent(InputType.Aim, UpdateAimInput);
            inputManager.UnsubscribeFromInputEvent(InputType.Jump, UpdateJumpInput);
            inputManager.UnsubscribeFromInputEvent(InputType.Sprint, UpdateSprintInput);
            inputManager.UnsubscribeFromInputEvent(InputType.Interact, InteractInput);
            inventoryManager.RemoveListener<ChangeCurrentWeaponEvent>(OnChangeWeapon, EventContextType.Scene);

            fightController.Release();
            movementController.DeInit();
            ikController.DeInit();
            // Also hides the interact button, so the next actor does not inherit it.
            ClearNearVehicle();
            defaultView.ToggleCrosshair(false);
            // Inputs are cleared so a held key does not act again on the next Play.
            ResetInputs();
            isStopped = true;
        }

        private void SetWeapon(IWeapon weapon)
        {
            currentWeapon = weapon;
            var animator = playerPresenter.GetAnimator();
            // Melee weapons and weapons of any other kind set the bool to false.
            animator.SetBool(HasWeaponAnimationStateName, weapon is IRangeWeapon);

            if (weapon is MeleeResultingWeapon meleeWeapon)
            {
                fightController.SetMeleeFightMoveInfos(meleeWeapon.MeleeFightMoveInfos);
                fightController.SetWeapon(meleeWeapon);
            }
            else if (weapon is IRangeWeapon rangeWeapon)
            {
                // The IK is set up again for each ranged weapon picked, with its config.
                ikController.Init();
                ikController.SetRangeWeaponConfig(rangeWeapon);
            }
        }

        private void OnChangeWeapon(InventoryEventParametrs parametrs)
        {
            // Releasing first ends any running melee move before the weapon it uses changes.
            fightController.Release();
            SetWeapon(parametrs.WeaponParametrs.NewCurrentWeapon);
        }

        private bool IsMeleeAttack()
        {
            return aimInput && currentWeapon is MeleeResultingWeapon;
        }

        /// <summary>
        /// Deep water hands the player to the swimming actor.
        /// </summary>
        private bool ProcessWater()
        {
            var interactionType = waterManager.GetWaterInteractionType(playerPresenter.GetTransform().position);
            // Only the swimming and underwater types hand over; any other water type is left to
            // the ground logic.
            if (interactionType != WaterInteractionType.Swiming && interactionType != WaterInteractionType.Underwater)
            {
                return false;
            }

            Stop();
            swimmingPlayerActor.Play();
            return true;
        }

        /// <summary>
        /// Falling with no ground within MinFreeFallHeight hands the player to the free-fall actor.
        /// </summary>
        private void ProcessFreeFall()
        {
            // Standing on ground or moving upward never counts as a fall.
            if (movementController.IsOnGround() || playerPresenter.GetRigidbody().velocity.y >= 0f)
            {
                return;
            }

            RaycastHit hit;
            var origin = playerPresenter.GetTransform().position;
            // A hit on a trigger collider does not count as ground. For example, falling with no
            // solid hit within 25 units starts the free fall.
            if (Physics.Raycast(new Ray(origin, Vector3.down), out hit, MinFreeFallHeight, groundedLayerMask)
                && !hit.collider.isTrigger)
            {
                return;
            }

            Stop();
            freeFallPlayerActor.Play();
        }

        private void PlayHitEffect(string sound, Vector3 hitPos, Vector3 hitDir)
        {
            hitVFXParams.Set("Hit/Blood");
            // The blood effect points against the hit direction, back toward where the hit came
            // from.
            hitVFXParams.Set(hitPos, -hitDir);
            vfxManager.PlayEffect(hitVFXParams);
            soundManager.Play(sound, hitPos);
        }

        /// <summary>
        /// The vehicle manager that holds the vehicle decides whether the player may get in.
        /// </summary>
        private bool IsPlayerCanGetInVehicle(int vehicleID)
        {
            // The first manager that holds the ID decides; an ID no manager holds is refused.
            for (int i = 0; i < vehicleManagers.Length; i++)
            {
                if (vehicleManagers[i].IsContainsID(vehicleID))
                {
                    return vehicleManagers[i].IsPlayerCanGetInVehicle(vehicleID);
                }
            }

            return false;
        }

        private void ClearNearVehicle()
        {
            // Returns early when no vehicle is near, so UI calls are not repeated on every Stop.
            if (nearVehicleID == -1)
            {
                return;
            }

            nearVehicleID = -1;
            fightController.SetVehicleID(-1);
            defaultUIController.ChangeInteractButtonType(InteractButtonType.None);
            defaultUIController.ToggleInteractButton(false);
        }

        private void InteractInput(float value)
        {
            // Only an exact 1 counts as pressed; near a vehicle it starts getting in at once.
            if (value != 1f)
            {
                return;
            }

            if (!isStopped && nearVehicleID != -1)
            {
                // Copied first because Stop clears nearVehicleID through ClearNearVehicle.
                var vehicleID = nearVehicleID;
                Stop();
                goToCarPlayerActor.Play(vehicleID);
            }
        }

        private void UpdateXInput(float value)
        {
            keyInput.x = Mathf.Abs(value) < InputThreshold ? 0f : value;
        }

        private void UpdateYInput(float value)
        {
            keyInput.y = Mathf.Abs(value) < InputThreshold ? 0f : value;
        }

        private void UpdateAimInput(float value)
        {
            // Like the other buttons, only an exact 1 counts as held; any other value releases it.
            aimInput = value == 1f;
        }

        private void UpdateJumpInput(float value)
        {
            jumpInput = value == 1f;
        }

        private void UpdateSprintInput(float value)
        {
            sprintInput = value == 1f;
        }

        private void ResetInputs()
        {
            keyInput = Vector2.zero;
            aimInput = false;
            jumpInput = false;
            sprintInput = false;
        }
    }
}
