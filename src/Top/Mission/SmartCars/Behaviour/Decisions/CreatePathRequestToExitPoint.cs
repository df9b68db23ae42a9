/*
 * Requests a car path to a point ahead of the car. It looks 50 units along the sensor's forward
 * direction and snaps that point to the nearest NavMesh position within 20 units.
 */
namespace Brarorix.Top.Mission.SmartCars.Behaviour.Decisions
{
    using Pathfinding;
    using UnityEngine;
    using UnityEngine.AI;

    [CreateAssetMenu(fileName = "CreatePathRequestToExitPoint",
        menuName = "Car/Decisions/CreatePathRequestToExitPoint Decision", order = 1)]
    public class CreatePathRequestToExitPoint : CarDecision
    {
        /// <summary>
        /// Used only as the out target of SamplePosition; one instance per asset, shared by all
        /// cars.
        /// </summary>
        private NavMeshHit navMeshHit;
        private const int MaxDistanceToExitPoint = 50;
        private const int SearchPointRange = 20;

        public override bool GetDecision(CarBehaviourController controller)
        {
            var start = controller.Car.Presenter.GetSensorTranform().position;
            var point = start + controller.Car.Presenter.GetSensorTranform().forward * MaxDistanceToExitPoint;
            // Example: start (0,0,0) facing +z gives (0,0,50). If any NavMesh point lies within 20
            // units, that point is used. Otherwise the target becomes the start itself.
            if (NavMesh.SamplePosition(point, out navMeshHit, SearchPointRange, NavMesh.AllAreas))
            {
                point = navMeshHit.position;
            }
            else
            {
                point = start;
            }
            var carId = controller.Car.Status.VehicleID;
            return controller.PathfindMng.CreatePathRequest(carId, start, point, RequestAgent.Car);
        }
    }
}
