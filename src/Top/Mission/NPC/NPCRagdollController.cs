/*
 * Ragdoll controller for NPCs that hands its three stand-up hooks to the injected NPC manager: a
 * failed wake-up is reported, standing up needs the manager's approval, and a finished stand-up is
 * reported back.
 */
using Brarorix.Top.Mission.Common;
using UnityEngine;

namespace Brarorix.Top.Mission.NPC
{
    public class NPCRagdollController : BaseRagdollController
    {
        private readonly INPCManager npcManager;

        public NPCRagdollController(INPCManager npcManager, 
            Animator animator,
            Transform transform, 
            ModelHelper modelHelper, 
            LayerMask groundedLayerMask) : 
            base(animator, transform, modelHelper, groundedLayerMask)
        {
            this.npcManager = npcManager;
        }

        protected override void OnFailWakeupAttempt()
        {
            npcManager.RagdollControllerFailedWakeupAttempt(this);
        }

        /// <summary>
        /// The manager decides, for this controller instance, whether the ragdoll may stand up now.
        /// </summary>
        protected override bool AdditionalStandUpCondition()
        {
            return npcManager.IsRagdollControllerCanStandUp(this);
        }

        protected override void EndStandUp()
        {
            npcManager.RagdollControllerStandUp(this);
        }
    }
}
