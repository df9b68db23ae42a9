/*
 * Halts the car and clears its current path through its move controller each time this action
 * runs.
 */
namespace Brarorix.Top.Mission.SmartCars.Behaviour.Actions
{
    using UnityEngine;

    [CreateAssetMenu(fileName = "StopCar",
        menuName = "Car/Actions/StopCar Action", order = 1)]
    public class StopCar : CarAction
    {
        public override void DoAction(CarBehaviourController controller)
        {
            controller.Car.MoveController.StopMoveClearPath();
        }
    }
}
