/*
 * Base for action assets: subclasses act on the given controller and pull services from the
 * context when they need them.
 */
using Brarorix.Injectro.Core;
using UnityEngine;
using UnityEngine.Serialization;

namespace Brarorix.Top.Mission.NPC.NPCBehaviour.Actions
{
    public abstract class NPCAction : ScriptableObject
    {
        public abstract void DoAction(InjectroContext context, NPCBehaviourController controller);
    }
}
