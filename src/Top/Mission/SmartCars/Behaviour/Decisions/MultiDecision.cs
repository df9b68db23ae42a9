/*
 * Combines child decisions with a logical AND.
 */
namespace Brarorix.Top.Mission.SmartCars.Behaviour.Decisions
{
    using UnityEngine;

    [CreateAssetMenu(fileName = "MultiDecision",
           menuName = "Car/Decisions/Multi Decision", order = 1)]
    public class MultiDecision : CarDecision
    {
        [SerializeField] private CarDecision[] decisions = new CarDecision[0];

        public override bool GetDecision(CarBehaviourController controller)
        {
            bool result = true;
            int len = decisions.Length;
            // An empty array gives false instead of the AND's usual true.
            if (len == 0)
            {
                return false;
            }
            for (int i = 0; i < len; i++)
            {
                // &= does not short-circuit, so every child runs, with its side effects, even
                // after one returns false.
                result &= decisions[i].GetDecision(controller);
            }
            return result;
        }
    }
}
