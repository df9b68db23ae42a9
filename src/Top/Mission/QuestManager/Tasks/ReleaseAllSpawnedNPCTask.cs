/*
 * Instant quest step: releases every NPC spawned for the quest, then finishes within the same
 * setup call.
 */
using Brarorix.Top.Mission.QuestManager.Tasks;

namespace Brarorix.Top.Mission.QuestManager.Tasks
{
    public class ReleaseAllSpawnedNPCTask : AbstractTask
    {
        protected override void SetUpTask()
        {
            questReferencesContainer.questManager.ReleaseSpawnedQuestNPCs();
            FinishTask();
        }
    }
}
