/*
 * Decision that always returns true, so a transition using it takes its TrueState whenever that
 * state is not null.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.SmartCars.Behaviour.Decisions
{
    [CreateAssetMenu(fileName = "AlwaysTrueDecision", menuName = "Car/Decisions/AlwaysTrueDecision Decision", order = 1)]
    public class AlwaysTrueDecision : CarDecision
    {
        public override bool GetDecision(CarBehaviourController controller)
        {
            return true;
        }
    }
}
