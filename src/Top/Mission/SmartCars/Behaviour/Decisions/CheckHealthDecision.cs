/*
 * Float decision on current health as a fraction of DefaultHealth.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.SmartCars.Behaviour.Decisions
{
    [CreateAssetMenu(fileName = "CheckHealthDecision", menuName = "Car/Decisions/CheckHealth Decision", order = 1)]
    public class CheckHealthDecision : CheckFloatValueCarDecision
    {
        public override float GetCheckValue(CarBehaviourController controller)
        {
            // The float cast keeps the division fractional. For example, 30 / 120 gives 0.25,
            // which passes LessThan with a threshold of 0.3.
            return controller.Car.Status.CurrentHealth / (float)controller.Car.Status.Info.DefaultHealth;
        }
    }
}
