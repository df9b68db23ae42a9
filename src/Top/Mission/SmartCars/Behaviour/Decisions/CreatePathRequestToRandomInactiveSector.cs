/*
 * Picks a random road point in an inactive sector from the traffic manager and requests a car path
 * to it from the sensor transform.
 */
namespace Brarorix.Top.Mission.SmartCars.Behaviour.Decisions
{
    using Pathfinding;
    using RoadSystem;
    using UnityEngine;

    [CreateAssetMenu(fileName = "CreatePathRequestToRandomInactiveSector",
        menuName = "Car/Decisions/CreatePathRequestToRandomInactiveSector Decision", order = 1)]
    public class CreatePathRequestToRandomInactiveSector : CarDecision
    {
        public override bool GetDecision(CarBehaviourController controller)
        {
            RoadPoint point = controller.TrafficMng.GetRandomRoadPointInactiveSector();

            // With no road point, no request is made and the decision is false.
            if (point == null)
            {
                return false;
            }

            Vector3 targetPoint = point.Point;
            var carId = controller.Car.Status.VehicleID;
            var start = controller.Car.Presenter.GetSensorTranform().position;
            // Otherwise the result is whatever CreatePathRequest returns.
            return controller.PathfindMng.CreatePathRequest(carId, start, targetPoint, RequestAgent.Car);
        }
    }
}
