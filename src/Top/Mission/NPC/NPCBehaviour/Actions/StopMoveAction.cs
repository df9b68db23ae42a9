/*
 * NPC action asset that sets the NPC controller's movement point to Vector3.zero; it reads nothing
 * from the context and keeps no state.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Top.Mission.NPC.NPCBehaviour.Actions
{
    [CreateAssetMenu(fileName = "StopMoveAction", menuName = "NPC/Actions/Stop Move Action", order = 1)]
    public class StopMoveAction : NPCAction
    {
        public override void DoAction(InjectroContext context, NPCBehaviourController controller)
        {
            controller.GetNPCController().SetMovementPoint(Vector3.zero);
        }
    }
}
