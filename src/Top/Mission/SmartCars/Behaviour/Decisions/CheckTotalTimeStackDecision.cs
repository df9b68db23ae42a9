/*
 * Float decision on the move controller's TotalStackedTime, so a graph can branch once it crosses
 * the configured threshold.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.SmartCars.Behaviour.Decisions
{
    [CreateAssetMenu(fileName = "CheckTotalTimeStackDecision", menuName = "Car/Decisions/CheckTotalTimeStack Decision", order = 1)]
    public class CheckTotalTimeStackDecision: CheckFloatValueCarDecision
    {
        public override float GetCheckValue(CarBehaviourController controller)
        {
            return controller.Car.MoveController.TotalStackedTime;
        }
    }
}
