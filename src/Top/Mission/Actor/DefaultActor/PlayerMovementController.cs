/*
 * Adds stamina to the humanoid movement controller. Jump and sprint are allowed only when the
 * player manager reports enough stamina for that action, and the OnJump and OnSprint hooks then
 * spend it through ConfirmStaminaAction. A stamina value set from outside is written to the
 * animator's "Stamina" float on every animator update, damped over StaminaDumpTime.
 */
using Brarorix.Top.Mission.NPC;
using Brarorix.Top.Mission.Player;
using UnityEngine;

namespace Brarorix.Top.Mission.Actor.DefaultActor
{
    public class PlayerMovementController : HumanoidMovementController
    {
        private const float StaminaDumpTime = 0.5f;
        private const string StaminaAnimationStateName = "Stamina";

        private readonly IPlayerManager playerManager;
        private readonly int staminaAnimationStateHash;

        private float staminaAnimationState;

        public PlayerMovementController(IPlayerManager playerManager, PhysicMaterial highFrictionMaterial,
            PhysicMaterial zeroFrictionMaterial, LayerMask groundLayerMask, Global.Sound.ISoundManager soundManager)
            : base(highFrictionMaterial, zeroFrictionMaterial, groundLayerMask, soundManager)
        {
            this.playerManager = playerManager;
            
            staminaAnimationStateHash = Animator.StringToHash(StaminaAnimationStateName);
        }

        /// <summary>
        /// Only stores the value; it reaches the animator on the next UpdateAnimator call.
        /// </summary>
        public void SetStaminaAnimationState(float value)
        {
            staminaAnimationState = value;
        }

        protected override bool AdditionalJumpCondition()
        {
            return playerManager.IsEnoughStaminaForAction(StaminaActionType.Jump);
        }

        protected override void OnJump()
        {
            playerManager.ConfirmStaminaAction(StaminaActionType.Jump);
        }

        protected override bool AdditionalSprintCondition()
        {
            return playerManager.IsEnoughStaminaForAction(StaminaActionType.Sprint);
        }

        protected override void OnSprint()
        {
            playerManager.ConfirmStaminaAction(StaminaActionType.Sprint);
        }

        protected override void UpdateAnimator(HumanoidMovementInput movementInput, Vector3 moveVector, Vector3 velocity)
        {
            base.UpdateAnimator(movementInput, moveVector, velocity);
            
            // With a damp time, SetFloat eases the parameter toward the target over about half a
            // second instead of jumping. It runs after the base update each time, so the parameter
            // keeps converging from frame to frame.
            controlledAnimator.SetFloat(staminaAnimationStateHash, staminaAnimationState,
                StaminaDumpTime, Time.deltaTime);
        }
    }
}
