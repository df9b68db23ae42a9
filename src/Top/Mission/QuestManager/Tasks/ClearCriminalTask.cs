/*
 * Resets the criminal state through the quest manager and finishes immediately, handling no
 * events.
 */
namespace Brarorix.Top.Mission.QuestManager.Tasks
{
    public class ClearCriminalTask : AbstractTask
    {
        protected override void SetUpTask()
        {
            questReferencesContainer.questManager.ResetCriminal();
            
            FinishTask();
        }
    }
}
