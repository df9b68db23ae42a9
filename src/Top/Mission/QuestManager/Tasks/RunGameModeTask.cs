/*
 * Instant quest step that finishes first and only then starts the named game mode through the game
 * mode manager.
 */
using Brarorix.Top.Mission.QuestManager.Tasks;
using UnityEngine;

namespace Brarorix.Top.Mission.QuestManager.Tasks
{
    public class RunGameModeTask : AbstractTask
    {
        [SerializeField] [SelectiveString("GameModeName")] string modeType;
        protected override void SetUpTask()
        {
            FinishTask();
            questReferencesContainer.GameModeManager.RunGameMode(modeType);
        }
    }

}
