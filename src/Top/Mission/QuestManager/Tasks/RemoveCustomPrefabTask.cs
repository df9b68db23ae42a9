/*
 * Instant quest step that removes the custom prefab the quest manager spawned earlier, then
 * finishes within setup.
 */
using Brarorix.Top.Mission.QuestManager.Tasks;
using UnityEngine;

namespace Brarorix.Top.Mission.QuestManager.Tasks
{
    public class RemoveCustomPrefabTask : AbstractTask
    {
        protected override void SetUpTask()
        {
            questReferencesContainer.questManager.RemoveSpawnedCustomPrefab();
            FinishTask();
        }
    }
}
