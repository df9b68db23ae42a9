/*
 * Action asset that triggers a melee attack on the NPC controller each time it runs, with no
 * parameters or cached state.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Top.Mission.NPC.NPCBehaviour.Actions
{
    [CreateAssetMenu(fileName = "MeleeFight", menuName = "NPC/Actions/Melee Fight", order = 1)]
    public class MeleeFight : NPCAction
    {
        public override void DoAction(InjectroContext context, NPCBehaviourController controller)
        {
            controller.GetNPCController().MeleeFight();
        }
    }
}
