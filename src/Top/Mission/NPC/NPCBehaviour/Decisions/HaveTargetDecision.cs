/*
 * Decision asset that is true while the NPC manager can name a best target for this NPC's ID, and
 * false when the manager returns null.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Top.Mission.NPC.NPCBehaviour.Decisions
{
    [CreateAssetMenu(fileName = "HaveTargetDecision", menuName = "NPC/Decisions/Have Target Decision", order = 1)]
    public class HaveTargetDecision : NPCDecision
    {
        private InjectroContext stashedContext;
        private INPCManager npcManager;

        public override bool GetDecision(InjectroContext context, NPCBehaviourController controller)
        {
            // The manager is cached and fetched again only when the context changes or the cache
            // is empty.
            if (npcManager == null || stashedContext != context)
            {
                stashedContext = context;
                npcManager = context.GetBean<INPCManager>();
            }

            return npcManager.GetBestTargetForNPC(controller.ID) != null;
        }
    }
}
