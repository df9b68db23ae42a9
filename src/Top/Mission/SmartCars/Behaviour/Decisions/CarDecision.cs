/*
 * Base asset for transition conditions, evaluated against one car's controller.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.SmartCars.Behaviour.Decisions
{
    public abstract class CarDecision : ScriptableObject
    {
        public abstract bool GetDecision(CarBehaviourController controller);
    }
}
