/*
 * Behaviour-graph action asset that asks the NPC controller to switch to the weapon type chosen in
 * the inspector each time it runs.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Weapon;
using UnityEngine;

namespace Brarorix.Top.Mission.NPC.NPCBehaviour.Actions
{
    [CreateAssetMenu(fileName = "ChangeWeaponAction", menuName = "NPC/Actions/Change Weapon Action", order = 1)]
    public class ChangeWeaponAction : NPCAction
    {
        [SerializeField] private WeaponType needWeapon;

        public override void DoAction(InjectroContext context, NPCBehaviourController controller)
        {
            controller.GetNPCController().ChangeWeapon(needWeapon);
        }
    }
}
