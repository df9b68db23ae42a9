/*
 * Passes on the move controller's LastWaypointReached flag unchanged, adding no distance or timing
 * check of its own.
 */
namespace Brarorix.Top.Mission.SmartCars.Behaviour.Decisions
{
    using UnityEngine;

    [CreateAssetMenu(fileName = "TargetWayPointReached",
          menuName = "Car/Decisions/TargetWayPointReached Decision", order = 1)]
    public class TargetWayPointReached : CarDecision
    {
        public override bool GetDecision(CarBehaviourController controller)
        {
            return controller.Car.MoveController.LastWaypointReached;
        }
    }
}
