/*
 * Quest step that teleports the player to teleportPosition's position and rotation through the
 * quest manager; it finishes when TeleportPlayer returns true and fails otherwise.
 */
using UnityEngine;
using Brarorix.Top.Mission.QuestManager.Tasks;

namespace Brarorix.Top.Mission.QuestManager.Tasks
{
    public class TeleportPlayerToPositionTask : AbstractTask
    {
        [SerializeField] private Transform teleportPosition;
        protected override void SetUpTask()
        {
            Vector3 pos = teleportPosition.position;
            Quaternion rot = teleportPosition.rotation;
            if (questReferencesContainer.questManager.TeleportPlayer(pos, rot))
            {
                FinishTask();
            }
            else
            {
                FailTask();
            }
        }
    }

}
