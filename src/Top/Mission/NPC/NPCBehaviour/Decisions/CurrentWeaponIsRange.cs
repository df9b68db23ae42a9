/*
 * Decision asset that is true when the NPC controller reports its current weapon as ranged; it
 * keeps no state.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Top.Mission.NPC.NPCBehaviour.Decisions
{
    [CreateAssetMenu(fileName = "CurrentWeaponIsRange", menuName = "NPC/Decisions/Current Weapon Is Range", order = 1)]
    public class CurrentWeaponIsRange : NPCDecision
    {
        public override bool GetDecision(InjectroContext context, NPCBehaviourController controller)
        {
            return controller.GetNPCController().CurrentWeaponIsRanged();
        }
    }
}
