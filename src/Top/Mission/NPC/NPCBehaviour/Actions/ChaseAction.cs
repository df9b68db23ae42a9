/*
 * Action asset that steers an NPC toward either the player or the best target the NPC manager
 * picks for it. It sets the forward input, works out a world position for the chosen target and
 * hands that position to the controller as the movement point.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.Player;
using UnityEngine;

namespace Brarorix.Top.Mission.NPC.NPCBehaviour.Actions
{
    [CreateAssetMenu(fileName = "ChaseAction", menuName = "NPC/Actions/Chase Action", order = 1)]
    public class ChaseAction : NPCAction
    {
        private enum ChaseTargetType
        {
            Player = 0,
            ClosestEnemy,
        }

        [SerializeField] private float MoveInput = 1;
        [SerializeField] private ChaseTargetType targetType;
        private InjectroContext stashedContext;

        private IPlayerManager playerManager;
        private INPCManager npcManager;

        public override void DoAction(InjectroContext context, NPCBehaviourController controller)
        {
            // Managers are resolved on first use and again only when a different context arrives.
            // Only playerManager is tested because both managers are filled together.
            if (playerManager == null || stashedContext != context)
            {
                stashedContext = context;
                playerManager = context.GetBean<IPlayerManager>();
                npcManager = context.GetBean<INPCManager>();
            }

            var npcController = controller.GetNPCController();
            npcController.ForwardInputWithoutAim = MoveInput;
            Vector3 targetPosition = Vector3.zero;
            switch (targetType)
            {
                case ChaseTargetType.Player:
                    targetPosition = playerManager.GetPlayerPosition();
                    break;
                case ChaseTargetType.ClosestEnemy:
                    Transform target = npcManager.GetBestTargetForNPC(controller.ID);
                    // With no target the NPC's own position is used, so the NPC is sent to where
                    // it already stands.
                    targetPosition = target == null ? npcController.GetNPCPosition() : target.position;
                    break;
                default:
                    break;
            }

            npcController.SetMovementPoint(targetPosition);
        }
    }
}
