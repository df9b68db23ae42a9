/*
 * Adds player-specific behaviour on top of the shared ragdoll controller. It keeps a detached
 * camera target between the character's toes and passes wake-up and stand-up decisions to the
 * player actor. The two update methods split the work by state: the fixed update moves the target
 * only in the animated state, and the late update moves it in every other state.
 */
using Brarorix.Top.Mission.Actor.RagdollActor;
using Brarorix.Top.Mission.Common;
using UnityEngine;

namespace Brarorix.Top.Mission.Player
{
    public class PlayerRagdollController : BaseRagdollController
    {
        private readonly IRagdollPlayerActor ragdollPlayerActor;
        private Transform cameraTarget;
        /// <summary>
        /// The target is first moved to the character, then unparented, so from then on only
        /// UpdateCameraTargetPosition moves it and it does not inherit the rig's motion.
        /// </summary>
        public PlayerRagdollController(IRagdollPlayerActor actor, Animator animator, Transform transform, ModelHelper modelHelper, Transform ragdollCameraTarget, LayerMask groundedLayerMask) : base(animator, transform, modelHelper, groundedLayerMask)
        {
            ragdollPlayerActor = actor;
            cameraTarget = ragdollCameraTarget;
            cameraTarget.position = transform.position;
            cameraTarget.SetParent(null);
        }
        public void ProcessFixedUpdate()
        {
            // Runs only in the Anim state. ProcessLateUpdate covers all the other states, so at
            // most one of them moves the target each frame.
            if (currentState != RagdollState.Anim) return;
            UpdateCameraTargetPosition();
        }
        public override void ProcessLateUpdate()
        {
            
            if (currentState == RagdollState.Anim) return;
            base.ProcessLateUpdate();
            UpdateCameraTargetPosition(); 
        }
        protected override void OnFailWakeupAttempt()
        {
            ragdollPlayerActor.RagdollFailWakeupAttempt();
        }
        protected override bool AdditionalStandUpCondition()
        {
            return ragdollPlayerActor.IsRagdollCanWakeUp();
        }
        protected override void EndStandUp()
        {
            ragdollPlayerActor.RagdollEndStandUp();
        }
        protected override float GetUpOffset()
        {
            // A fixed 0.1 offset for this controller's stand-up.
            return 0.1f;
        }
        private void UpdateCameraTargetPosition()
        {
         
            // Midpoint of both toe bones. For example, toes at (0,0,0) and (0.2,0,0) give a target
            // of (0.1,0,0). The rotation follows the root transform.
            var pos = 0.5f * (GetBoneTransform(HumanBodyBones.LeftToes).position + GetBoneTransform(HumanBodyBones.RightToes).position);
            cameraTarget.position = pos;
            cameraTarget.rotation = rootTransform.rotation;
        }
    }
}
