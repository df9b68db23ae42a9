using System;
using Brarorix.Top.Mission.NPC.NPCBehaviour.Actions;
using Brarorix.Top.Mission.NPC.NPCBehaviour.Decisions;
using XNode;

namespace Brarorix.Top.Mission.NPC.NPCBehaviour
{
    /// <summary>
    /// One state of an NPC behaviour graph: the actions run while it is current and the
    /// transitions tried after them.
    /// </summary>
    public class NPCBehaviourState : Node
    {
        public NPCAction[] Actions = new NPCAction[0];
        public Transition[] Transitions = new Transition[0];

        /// <summary>
        /// Goes to TrueState when all decisions hold, otherwise to FalseState; a null state keeps
        /// the current one.
        /// </summary>
        [Serializable]
        public class Transition
        {
            public NPCDecision[] Decisions = new NPCDecision[0];
            public NPCBehaviourState TrueState;
            public NPCBehaviourState FalseState;
        }
    }
}
