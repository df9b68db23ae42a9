/*
 * Decision asset that measures the distance from the NPC to the player, to its best target or to
 * its current shoot target, and compares that distance with targetRange. isGreater picks which
 * side of the range counts as true. Managers are cached per context.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.Player;
using UnityEngine;

namespace Brarorix.Top.Mission.NPC.NPCBehaviour.Decisions
{
    [CreateAssetMenu(fileName = "RangeToTargetDecision", menuName = "NPC/Decisions/Range To Target Decision", order = 1)]
    public class RangeToTargetDecision : NPCDecision
    {
        private enum TargetType
        {
            Player = 0,
            ClosestTarget,
            SelectedShootTarget
        }

        [SerializeField] private TargetType targetType;
        [SerializeField] private float targetRange;
        [SerializeField] private bool isGreater;
        private InjectroContext stashedContext;

        private IPlayerManager playerManager;
        private INPCManager npcManager;

        public override bool GetDecision(InjectroContext context, NPCBehaviourController controller)
        {
            if (playerManager == null || stashedContext != context)
            {
                stashedContext = context;
                playerManager = context.GetBean<IPlayerManager>();
                npcManager = context.GetBean<INPCManager>();
            }

            var npcController = controller.GetNPCController();
            Vector3 targetPosition = Vector3.zero;
            switch (targetType)
            {
                case TargetType.Player:
                    targetPosition = playerManager.GetPlayerPosition();
                    break;
                case TargetType.ClosestTarget:
                    Transform target = npcManager.GetBestTargetForNPC(controller.ID);
                    // A missing target maps to Vector3.zero, which the distance step treats as no
                    // target.
                    targetPosition = target == null ? Vector3.zero : target.position;
                    break;
                case TargetType.SelectedShootTarget:
                    Transform shootTarget = controller.GetNPCController().GetShootTarget();
                    targetPosition = shootTarget == null ? Vector3.zero : shootTarget.position;
                    break;
                default:
                    break;
            }

            // Vector3.zero stands for no target and gives distance 0, so the result is true when
            // isGreater is false and false when it is true. A target that really stands at the
            // origin is read the same way.
            var distanceValue = targetPosition == Vector3.zero ? 0 : Vector3.Distance(npcController.GetNPCPosition(), targetPosition);
            if (!isGreater)
            {
                return distanceValue <= targetRange;
            }

            // Example: targetRange 10 and distance 12 give true here; a distance of exactly 10
            // falls on the not-greater side.
            return distanceValue > targetRange; 
        }
    }
}
