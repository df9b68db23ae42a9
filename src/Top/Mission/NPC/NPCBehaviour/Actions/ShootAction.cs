/*
 * NPC action asset that tells the controller's NPC controller to shoot at its current target; the
 * context is not used.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Top.Mission.NPC.NPCBehaviour.Actions
{
    [CreateAssetMenu(fileName = "ShootAction", menuName = "NPC/Actions/Shoot Action", order = 1)]
    public class ShootAction : NPCAction
    {
        public override void DoAction(InjectroContext context, NPCBehaviourController controller)
        {
            controller.GetNPCController().ShootInTarget();
        }
    }
}
