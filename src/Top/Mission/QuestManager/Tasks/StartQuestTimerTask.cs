/*
 * Instant quest step that sets the quest manager's quest time to questTimeLimit and enables its
 * quest timer, then finishes without waiting for the timer.
 */
using Brarorix.Top.Mission.QuestManager.Tasks;
using UnityEngine;

namespace Brarorix.Top.Mission.QuestManager.Tasks
{
    public class StartQuestTimerTask : AbstractTask
    {
        [SerializeField] private float questTimeLimit = 5f;

        protected override void SetUpTask()
        {
            questReferencesContainer.questManager.SetQuestTime(questTimeLimit);
            questReferencesContainer.questManager.SetCheckQuestTimer(true);
            FinishTask();
        }
    }
}
