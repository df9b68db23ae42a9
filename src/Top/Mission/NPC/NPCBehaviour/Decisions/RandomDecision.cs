/*
 * Decision asset that draws Random.value, a float from 0 to 1, and returns whether it falls inside
 * the inspector range, so a narrower range is true less often.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Top.Mission.NPC.NPCBehaviour.Decisions
{
    [CreateAssetMenu(fileName = "RandomDecision", menuName = "NPC/Decisions/Random Decision", order = 1)]
    public class RandomDecision : NPCDecision
    {
        [SerializeField, MinMaxRange(0f, 1f)]
        private RangedFloat minMaxRandom = new RangedFloat(0f, 1f);

        public override bool GetDecision(InjectroContext context, NPCBehaviourController controller)
        {
            return minMaxRandom.InRange(Random.value);
        }
    }
}
