/*
 * NPC action asset that picks a shoot target according to its serialized target type, then hands
 * the target's transform and aim offset to the NPC controller. Three services are cached from the
 * context and resolved again whenever a different context is passed. The None type passes a null
 * transform with a zero offset.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.Actor;
using Brarorix.Top.Mission.Player;
using UnityEngine;

namespace Brarorix.Top.Mission.NPC.NPCBehaviour.Actions
{
    [CreateAssetMenu(fileName = "SetShootTargetAction", menuName = "NPC/Actions/Set Shoot Target Action", order = 1)]
    public class SetShootTargetAction : NPCAction
    {
        [SerializeField]
        private AttackTargetType targetType;

        private enum AttackTargetType
        {
            None,
            Player,
            ClosestEnemy,
        }

        private InjectroContext stashedContext;
        private IPlayerManager playerManager;
        private ICurrentActorProcessor currentActorProcessor;
        private INPCManager npcManager;
        
        public override void DoAction(InjectroContext context, NPCBehaviourController controller)
        {
            // A null playerManager marks the first call, before anything has been resolved.
            if (playerManager == null || stashedContext != context)
            {
                stashedContext = context;
                playerManager = context.GetBean<IPlayerManager>();
                currentActorProcessor = context.GetBean<ICurrentActorProcessor>();
                npcManager = context.GetBean<INPCManager>();
            }

            
            Transform transform = null;
            var offset = Vector3.zero;
            switch (targetType)
            {
                case AttackTargetType.Player:
                    transform = playerManager.GetCurrentPlayerPresenter().GetTransform();
                    offset = currentActorProcessor.GetNPCTargetOffset();
                    break;
                case AttackTargetType.ClosestEnemy:
                    // The NPC manager picks the target for this NPC's ID and supplies the offset
                    // through the out parameter.
                    transform = npcManager.GetBestTargetForNPC(controller.ID, out offset);
                    break;
                case AttackTargetType.None:
                    break;
                default:
                    // Any value outside the three cases, such as one produced by a cast, throws.
                    throw new System.ArgumentOutOfRangeException();
            }
            
            controller.GetNPCController().SetShootTarget(transform, offset);
        }
    }
}
