/*
 * Decision asset that answers whether the target is in vision and also fires at the target on each
 * evaluation where it is visible.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Top.Mission.NPC.NPCBehaviour.Decisions
{
    [CreateAssetMenu(fileName = "VisionCheckAndShootDecision", menuName = "NPC/Decisions/Vision Check And Shoot Decision", order = 1)]
    public class VisionCheckAndShootDecision : NPCDecision
    {
        public override bool GetDecision(InjectroContext context, NPCBehaviourController controller)
        {
            var npcController = controller.GetNPCController();
            var canSeeTarget = npcController.IsTargetInVision();
            if (canSeeTarget)
            {
                // No shot is fired when the vision check fails.
                npcController.ShootInTarget();
            }

            return canSeeTarget;
        }
    }
}
