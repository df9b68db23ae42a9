/*
 * Int decision on the vehicle's groundedWheels. For example, LessThan with value 1 is true only
 * when groundedWheels is below 1.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.SmartCars.Behaviour.Decisions
{
    [CreateAssetMenu(fileName = "CheckGroundedWheelsDecision", menuName = "Car/Decisions/CheckGroundedWheels Decision", order = 1)]
    public class CheckGroundedWheelsDecision : CheckIntValueCarDecision
    {
        public override int GetCheckValue(CarBehaviourController controller)
        {
            return controller.Car.Presenter.GetVehicle().groundedWheels;
        }
    }
}
