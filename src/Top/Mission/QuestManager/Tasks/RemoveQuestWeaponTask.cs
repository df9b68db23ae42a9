/*
 * Instant quest step that has the quest manager unequip the quest weapon, then finishes within
 * setup.
 */
using UnityEngine;
using Brarorix.Top.Mission.QuestManager.Tasks;

namespace Brarorix.Top.Mission.QuestManager.Tasks
{
    public class RemoveQuestWeaponTask : AbstractTask
    {
        protected override void SetUpTask()
        {
            questReferencesContainer.questManager.UnequipQuestWeapon();
            FinishTask();
        }
    }

}
