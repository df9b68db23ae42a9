/*
 * xNode graph asset for NPC behaviour, whose StartState names the state where evaluation begins.
 */
using UnityEngine;
using XNode;

namespace Brarorix.Top.Mission.NPC.NPCBehaviour
{
    [CreateAssetMenu(fileName = "NPCBehaviourGraph", menuName = "NPC/Create Behaviour Graph", order = 1)]
    public class NPCBehaviourGraph : NodeGraph
    {
        public NPCBehaviourState StartState;
    }
}
