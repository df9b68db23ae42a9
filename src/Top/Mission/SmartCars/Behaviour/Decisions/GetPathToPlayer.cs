/*
 * Takes the points from this car's pending path request and, when they are available, sets them as
 * its waypoints.
 */
namespace Brarorix.Top.Mission.SmartCars.Behaviour.Decisions
{
    using System.Collections.Generic;
    using UnityEngine;

    [CreateAssetMenu(fileName = "GetPathToPlayer",
        menuName = "Car/Decisions/GetPathToPlayer Decision", order = 1)]
    public class GetPathToPlayer : CarDecision
    {
        /// <summary>
        /// Filled by ref from the pathfinding manager; held on the asset, so every car using it
        /// shares this buffer.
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
            // False means no points were applied to the move controller.
            return result;
        }
    }
}
