/*
 * Editor-created graph asset whose StartState is where the controller begins after
 * SetBehaviourGraph.
 */
using UnityEngine;
using XNode;

namespace Brarorix.Top.Mission.SmartCars.Behaviour
{
    [CreateAssetMenu(fileName = "CarBehaviourGraph", menuName = "Car/Create Behaviour Graph", order = 1)]
    public class CarBehaviourGraph : NodeGraph
    {
        public CarBehaviourState StartState;
    }
}
