/*
 * Action asset that makes an NPC flee opposite to its facing. It keeps its per-NPC state in the
 * controller's CacheVector, where Vector3.zero means no flee point has been chosen yet.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.Player;

using UnityEngine;

namespace Brarorix.Top.Mission.NPC.NPCBehaviour.Actions
{
    [CreateAssetMenu(fileName = "RunAwayAction", menuName = "NPC/Actions/Run Away Action", order = 1)]
    public class RunAwayAction : NPCAction
    {
        private const int RunPointDistance = 100;
        private const int MinDistanceForNewWaypoint = 5;
        [SerializeField] private float MoveInput = 1;

        public override void DoAction(InjectroContext context, NPCBehaviourController controller)
        {
            var npcController = controller.GetNPCController();
            npcController.ForwardInputWithoutAim = MoveInput;
            // Example: an NPC at the origin facing +Z gets the point (0,0,-100), 100 units behind
            // it. That point is cached and sent as the movement point.
            if (controller.CacheVector == Vector3.zero)
            {
                var forward = (npcController.GetNPCRotation() * Vector3.back).normalized;
                var targetPoint = npcController.GetNPCPosition() + forward * RunPointDistance;
                controller.CacheVector = targetPoint;
                npcController.SetMovementPoint(targetPoint);
                return;
            }

            // Reaching the last waypoint or coming within 5 units of the point clears the cache,
            // so the next call picks a fresh point from the current facing.
            if (controller.GetNPCController().LastWaypointReached ||
                Vector3.Distance(npcController.GetNPCPosition(), controller.CacheVector) < MinDistanceForNewWaypoint)
            {
                controller.CacheVector = Vector3.zero;
            }
        }
    }
}
