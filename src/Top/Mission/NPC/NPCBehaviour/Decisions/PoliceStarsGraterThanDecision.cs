/*
 * Decision asset that compares the current criminal star count from the police manager against an
 * inspector threshold. The manager is cached per context, like in the other decisions.
 */
using Brarorix.Injectro.Core;
using UnityEngine;
using Brarorix.Top.Mission.Police;

namespace Brarorix.Top.Mission.NPC.NPCBehaviour.Decisions
{
    [CreateAssetMenu(fileName = "PoliceStarsGraterThanDecision", menuName = "NPC/Decisions/Police Stars Grater Than Decision", order = 1)]
    public class PoliceStarsGraterThanDecision : NPCDecision
    {
        [SerializeField] private int policeStars;
        private InjectroContext stashedContext;
        private IPoliceManager policeManager;

        public override bool GetDecision(InjectroContext context, NPCBehaviourController controller)
        {
            if (policeManager == null || stashedContext != context)
            {
                stashedContext = context;
                policeManager = context.GetBean<IPoliceManager>();
            }

            // The comparison is strictly greater: with policeStars 2 the result is false at 2
            // stars and true from 3.
            return policeManager.CurrentCriminalStars() > policeStars;
        }
    }
}
