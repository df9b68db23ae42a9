/*
 * Requests a car path from the car's sensor transform to the player's current position, keyed by
 * vehicle ID.
 */
namespace Brarorix.Top.Mission.SmartCars.Behaviour.Decisions
{
    using UnityEngine;

    [CreateAssetMenu(fileName = "CreatePathRequestToPlayer",
         menuName = "Car/Decisions/CreatePathRequestToPlayer Decision", order = 1)]
    public class CreatePathRequestToPlayer : CarDecision
    {
        public override bool GetDecision(CarBehaviourController controller)
        {
            var playerPos = controller.PlayerMng.GetPlayerPosition();
            var carId = controller.Car.Status.VehicleID;
            var start = controller.Car.Presenter.GetSensorTranform().position;
            // The decision is true or false exactly as the pathfinding manager's CreatePathRequest
            // returns.
            return controller.PathfindMng.CreatePathRequest(carId, start, playerPos, Pathfinding.RequestAgent.Car);
        }
    }
}
