using System;
using Brarorix.Top.Mission.SmartCars.Behaviour.Actions;
using Brarorix.Top.Mission.SmartCars.Behaviour.Decisions;
using XNode;

namespace Brarorix.Top.Mission.SmartCars.Behaviour
{
    /// <summary>
    /// One state of a car behaviour graph: the actions run while it is current and the
    /// transitions tried after them.
    /// </summary>
    public class CarBehaviourState : Node
    {
        public CarAction[] Actions;
        public Transition[] Transitions;

        /// <summary>
        /// Goes to TrueState when the decision holds, otherwise to FalseState; a null state falls
        /// through to the next transition.
        /// </summary>
        [Serializable]
        public class Transition
        {
            public CarDecision Decision;
            public CarBehaviourState TrueState;
            public CarBehaviourState FalseState;
        }
    }
}
