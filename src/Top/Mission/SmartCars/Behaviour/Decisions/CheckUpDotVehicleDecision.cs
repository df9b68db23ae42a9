/*
 * Float decision on the vehicle's upDot, compared with this asset's threshold and operator.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.SmartCars.Behaviour.Decisions
{
    [CreateAssetMenu(fileName = "CheckUpDotVehicleDecision", menuName = "Car/Decisions/CheckUpDotVehicle Decision", order = 1)]
    public class CheckUpDotVehicleDecision : CheckFloatValueCarDecision
    {
        public override float GetCheckValue(CarBehaviourController controller)
        {
            return controller.Car.Presenter.GetVehicle().upDot;
        }
    }
}
