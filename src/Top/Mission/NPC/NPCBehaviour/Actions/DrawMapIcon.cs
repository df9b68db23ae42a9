/*
 * Action asset that places or updates a map icon for an NPC at the NPC's current position and
 * rotation. The icon is keyed by the controller's ID.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Map;
using UnityEngine;

namespace Brarorix.Top.Mission.NPC.NPCBehaviour.Actions
{
    [CreateAssetMenu(fileName = "DrawMapIcon", menuName = "NPC/Actions/DrawMapIcon Action", order = 1)]
    public class DrawMapIcon : NPCAction
    {
        [SerializeField] private MapIconType mapIcon;
        private InjectroContext stashedContext;

        private IMapManager mapManager;

        public override void DoAction(InjectroContext context, NPCBehaviourController controller)
        {
            // The map manager is fetched from the context on first use and again whenever a
            // different context is passed.
            if (mapManager == null || stashedContext != context)
            {
                stashedContext = context;
                mapManager = context.GetBean<IMapManager>();
            }

            int id = controller.ID;
            var position = controller.GetNPCController().GetNPCPosition();
            var rotation = controller.GetNPCController().GetNPCRotation();

            mapManager.SetMapIcon(id, mapIcon, position, rotation);
        }
    }
}
