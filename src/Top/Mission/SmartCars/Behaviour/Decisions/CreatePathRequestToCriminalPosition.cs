/*
 * Asks the police manager for the criminal's position and requests a car path there, keyed by
 * vehicle ID and starting from the sensor transform.
 */
namespace Brarorix.Top.Mission.SmartCars.Behaviour.Decisions
{
    using UnityEngine;

    [CreateAssetMenu(fileName = "CreatePathRequestToCriminalPosition",
         menuName = "Car/Decisions/CreatePathRequestToCriminalPosition Decision", order = 1)]
    public class CreatePathRequestToCriminalPosition : CarDecision
    {
        public override bool GetDecision(CarBehaviourController controller)
        {
            var point = controller.PoliceMng.SearchCriminalPosition();
            var carId = controller.Car.Status.VehicleID;
            var start = controller.Car.Presenter.GetSensorTranform().position;
            // The decision's result is the pathfinding manager's own return value for the request.
            return controller.PathfindMng.CreatePathRequest(carId,start, point, Pathfinding.RequestAgent.Car);
        }
    }
}
