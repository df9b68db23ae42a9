/*
 * Instant quest step: asks the quest manager to release its spawned quest car, then finishes
 * immediately.
 */
using Brarorix.Top.Mission.QuestManager.Tasks;

namespace Brarorix.Top.Mission.QuestManager.Tasks
{
    public class ReleaseSpawnedCarTask : AbstractTask
    {
        protected override void SetUpTask()
        {
            questReferencesContainer.questManager.ReleaseSpawnedQuestCar();
            FinishTask();
        }
    }
}
