/*
 * Instant quest step that passes isFreeze to the player manager's FreezeHp, so the same class can
 * both set and clear the freeze.
 */
using Brarorix.Top.Mission.QuestManager.Tasks;
using UnityEngine;

namespace Brarorix.Top.Mission.QuestManager.Tasks
{
    public class SetPlayerFreezeHPTask : AbstractTask
    {
        [SerializeField] private bool isFreeze;
        protected override void SetUpTask()
        {
            questReferencesContainer.playerManager.FreezeHp(isFreeze);
            FinishTask();
        }
    }
}
