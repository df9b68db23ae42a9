/*
 * Points the car straight ahead by setting a single waypoint 50 units along its sensor transform's
 * forward direction.
 */
namespace Brarorix.Top.Mission.SmartCars.Behaviour.Actions
{
    using System.Collections.Generic;
    using UnityEngine;

    [CreateAssetMenu(fileName = "FullThrottle",
      menuName = "Car/Actions/FullThrottle Action", order = 1)]
    public class FullThrottleAction : CarAction
    {
        /// <summary>
        /// One list reused on every call and shared by all cars using this asset; it is cleared
        /// before each fill.
        /// </summary>
        private readonly List<Vector3> cacheList = new List<Vector3>(1);
        
        public override void DoAction(CarBehaviourController controller)
        {
            cacheList.Clear();
            var carPresenter = controller.Car.Presenter;
            cacheList.Add(carPresenter.GetPosition() + carPresenter.GetSensorTranform().forward * 50);
            controller.Car.MoveController.SetWayPoints(cacheList);
        }
    }
}
