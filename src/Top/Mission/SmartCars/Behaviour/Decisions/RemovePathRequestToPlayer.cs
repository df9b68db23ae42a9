/*
 * Removes the car's path request by vehicle ID, whatever target it was made for; the decision's
 * result is the pathfinding manager's return value.
 */
namespace Brarorix.Top.Mission.SmartCars.Behaviour.Decisions
{
    using UnityEngine;

    [CreateAssetMenu(fileName = "RemovePathRequestToPlayer",
        menuName = "Car/Decisions/RemovePathRequestToPlayer Decision", order = 1)]
    public class RemovePathRequestToPlayer : CarDecision
    {
        public override bool GetDecision(CarBehaviourController controller)
        {
            var carId = controller.Car.Status.VehicleID;
            return controller.PathfindMng.RemovePathRequest(carId);
        }
    }
}
