/*
 * Decision asset that returns the NPC controller's own check of whether its target is in vision,
 * adding no logic or state.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Top.Mission.NPC.NPCBehaviour.Decisions
{
    [CreateAssetMenu(fileName = "TargetInVisionDecision", menuName = "NPC/Decisions/Target In Vision Decision", order = 1)]
    public class TargetInVisionDecision : NPCDecision
    {
        public override bool GetDecision(InjectroContext context, NPCBehaviourController controller)
        {
            return controller.GetNPCController().IsTargetInVision();
        }
    }
}
