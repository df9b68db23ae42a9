/*
 * Base for decision assets: subclasses answer a yes/no question about the given controller's NPC.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Top.Mission.NPC.NPCBehaviour.Decisions
{
    public abstract class NPCDecision : ScriptableObject
    {
        public abstract bool GetDecision(InjectroContext context, NPCBehaviourController controller);
    }
}
