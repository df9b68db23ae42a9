/*
 * Decision asset that asks the NPC controller whether it has a weapon of the type chosen in the
 * inspector, and returns that answer unchanged.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Weapon;
using UnityEngine;

namespace Brarorix.Top.Mission.NPC.NPCBehaviour.Decisions
{
    [CreateAssetMenu(fileName = "HaveWeaponTypeDecision", menuName = "NPC/Decisions/Have Weapon Type Decision", order = 1)]
    public class HaveWeaponTypeDecision : NPCDecision
    {
        [SerializeField] private WeaponType weaponType;

        public override bool GetDecision(InjectroContext context, NPCBehaviourController controller)
        {
            return controller.GetNPCController().IsHaveWeaponWithType(weaponType);
        }
    }
}
