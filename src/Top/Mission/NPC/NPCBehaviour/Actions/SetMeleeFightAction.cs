/*
 * Action asset that chooses a melee target for an NPC, either the player or the NPC manager's best
 * target. It passes the target's ID record and transform to the controller. Managers are cached
 * per context, as in the other actions.
 */
using System;
using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.RuntimeID;
using UnityEngine;

namespace Brarorix.Top.Mission.NPC.NPCBehaviour.Actions
{
    [CreateAssetMenu(fileName = "SetMeleeFightAction", menuName = "NPC/Actions/Set Melee Fight Action", order = 1)]
    public class SetMeleeFightAction : NPCAction
    {
        private enum AttackTargetType
        {
            None = 0,
            Player = 1,
            ClosestEnemy = 2,
        }

        [SerializeField] private AttackTargetType targetType;
        private InjectroContext stashedContext;

        private IPlayerManager playerManager;
        private INPCManager npcManager;

        public override void DoAction(InjectroContext context, NPCBehaviourController controller)
        {
            if (playerManager == null || stashedContext != context)
            {
                stashedContext = context;
                playerManager = context.GetBean<IPlayerManager>();
                npcManager = context.GetBean<INPCManager>();
            }

            // Both values stay null for None or when no enemy is found, and SetMeleeTarget is then
            // called with two nulls.
            MeleeTargetnfo targetInfo = null;
            Transform targetTransform = null;
            switch (targetType)
            {
                case AttackTargetType.Player:
                    var playerPresenter = playerManager.GetCurrentPlayerPresenter();
                    targetInfo = new MeleeTargetnfo()
                    {
                        id = playerManager.GetPlayerID()
                    };
                    targetTransform = playerPresenter.GetTransform();
                    break;
                case AttackTargetType.ClosestEnemy:
                    // The enemy's ID comes from an IWithID component on the returned transform.
                    var transform = npcManager.GetBestTargetForNPC(controller.ID);
                    // With no best target the melee target is cleared, because the call below
                    // still runs.
                    if (transform == null)
                    {
                        break;
                    }

                    targetInfo = new MeleeTargetnfo()
                    {
                        id = transform.GetComponent<IWithID>().ID
                    };
                    targetTransform = transform;
                    break;
                case AttackTargetType.None:
                    break;
                default:
                    // Only values outside the three enum members reach this case, such as an
                    // invalid serialized number.
                    throw new ArgumentOutOfRangeException();
            }

            controller.GetNPCController().SetMeleeTarget(targetInfo, targetTransform);
        }
    }
}
