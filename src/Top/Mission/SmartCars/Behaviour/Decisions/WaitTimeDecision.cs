/*
 * Becomes true once more than waitTime seconds have passed since the first call that found the
 * controller's timer unset.
 */
namespace Brarorix.Top.Mission.SmartCars.Behaviour.Decisions
{
    using UnityEngine;

    [CreateAssetMenu(fileName = "WaitTimeDecision",
     menuName = "Car/Decisions/WaitTime Decision", order = 1)]
    public class WaitTimeDecision : CarDecision
    {
        [SerializeField] private float waitTime;

        public override bool GetDecision(CarBehaviourController controller)
        {
            // A negative CacheFloat marks the timer unset; this decision never resets it.
            if(controller.CacheFloat < 0)
            {
                controller.CacheFloat = Time.time;
            }

            // Example: with waitTime 3 and a start stamp of 10.0, the result turns true once
            // Time.time exceeds 13.0.
            return Time.time - controller.CacheFloat > waitTime;
        }
    }
}
