/*
 * Instant quest step that zeroes the quest manager's quest time and disables its quest timer, then
 * finishes.
 */
using Brarorix.Top.Mission.QuestManager.Tasks;
using UnityEngine;

namespace Brarorix.Top.Mission.QuestManager.Tasks
{
    public class StopQuestTimerTask : AbstractTask
    {
        protected override void SetUpTask()
        {
            questReferencesContainer.questManager.SetQuestTime(0f);
            questReferencesContainer.questManager.SetCheckQuestTimer(false);
            FinishTask();
        }
    }

}
