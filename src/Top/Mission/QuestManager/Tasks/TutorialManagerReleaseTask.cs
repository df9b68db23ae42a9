/*
 * Instant quest step that calls SideRelease on the tutorial manager, then finishes within the same
 * setup call.
 */
using UnityEngine;
using Brarorix.Top.Mission.QuestManager.Tasks;

namespace Brarorix.Top.Mission.QuestManager.Tasks
{
    public class TutorialManagerReleaseTask : AbstractTask
    {
        protected override void SetUpTask()
        {
            questReferencesContainer.TutorialManager.SideRelease();
            FinishTask();
        }
    }

}
