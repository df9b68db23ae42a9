/*
 * Decision asset that always returns true, for transitions that should be taken whenever they are
 * checked.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Top.Mission.NPC.NPCBehaviour.Decisions
{
    [CreateAssetMenu(fileName = "TrueDecision", menuName = "NPC/Decisions/True Decision", order = 1)]
    public class TrueDecision : NPCDecision
    {
        public override bool GetDecision(InjectroContext context, NPCBehaviourController controller)
        {
            return true;
        }
    }
}
