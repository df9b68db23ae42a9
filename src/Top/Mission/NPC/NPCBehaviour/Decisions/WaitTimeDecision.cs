/*
 * Decision asset that becomes true once more than waitTime seconds have passed since its timer
 * started. The start time is kept on the controller.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Top.Mission.NPC.NPCBehaviour.Decisions
{
    [CreateAssetMenu(fileName = "WaitTimeDecision", menuName = "NPC/Decisions/WaitTime Decision", order = 1)]
    public class WaitTimeDecision : NPCDecision
    {
        [SerializeField] private float waitTime = 2;

        public override bool GetDecision(InjectroContext context, NPCBehaviourController controller)
        {
            // A negative WaitTimeFloat means the timer has not started. Example: a timer started
            // at 10.0 with waitTime 2 gives true after 12.0.
            if (controller.WaitTimeFloat < 0)
            {
                controller.WaitTimeFloat = Time.time;
            }

            return Time.time - controller.WaitTimeFloat > waitTime;
        }
    }
}
