/*
 * Quest step that only waits: SetUpTask gives the quest manager waitTime and turns on its waiting
 * timer, and WaitingTimeOver zeroes and disables that timer before finishing.
 */
using Brarorix.Top.Mission.QuestManager.Tasks;
using UnityEngine;

namespace Brarorix.Top.Mission.QuestManager.Tasks
{
    public class EmptyWaitTask : AbstractTask
    {
        [SerializeField] private float waitTime = 2f;

        public override void WaitingTimeOver()
        {
            questReferencesContainer.questManager.SetWaitTime(0f);
            questReferencesContainer.questManager.SetCheckWaitingTimer(false);
            FinishTask();
        }

        protected override void SetUpTask()
        {
            questReferencesContainer.questManager.SetWaitTime(waitTime);
            questReferencesContainer.questManager.SetCheckWaitingTimer(true);
        }
    }

}
