/*
 * Fetches the result of this car's earlier path request and, only when it is ready, gives its
 * points to the move controller.
 */
namespace Brarorix.Top.Mission.SmartCars.Behaviour.Decisions
{
    using System.Collections.Generic;
    using UnityEngine;

    [CreateAssetMenu(fileName = "GetPathFromRequest",
          menuName = "Car/Decisions/GetPathFromRequest Decision", order = 1)]
    public class GetPathFromRequest : CarDecision
    {
        /// <summary>
        /// Passed by ref so the pathfinding manager can fill or replace it; one buffer per asset,
        /// shared by all cars using it.
        /// </summary>
        private List<Vector3> points = new List<Vector3>(20);

        public override bool GetDecision(CarBehaviourController controller)
        {
            var carId = controller.Car.Status.VehicleID;
            bool result = controller.PathfindMng.GetPointsFromPathRequest(carId, ref points);
            if (result)
            {
                controller.Car.MoveController.SetWayPoints(points);
            }
            // False leaves the move controller's waypoints unchanged.
            return result;
        }
    }
}
