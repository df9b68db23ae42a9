/*
 * Removes this car's path request, keyed by its vehicle ID, and returns whatever the pathfinding
 * manager reports for the removal.
 */
namespace Brarorix.Top.Mission.SmartCars.Behaviour.Decisions
{
    using UnityEngine;

    [CreateAssetMenu(fileName = "RemovePathRequest",
        menuName = "Car/Decisions/RemovePathRequest Decision", order = 1)]
    public class RemovePathRequest : CarDecision
    {
        public override bool GetDecision(CarBehaviourController controller)
        {
            var carId = controller.Car.Status.VehicleID;
            return controller.PathfindMng.RemovePathRequest(carId);
        }
    }
}
