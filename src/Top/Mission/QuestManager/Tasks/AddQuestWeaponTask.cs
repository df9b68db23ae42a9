/*
 * Equips the configured quest weapon through the quest manager and then finishes at once, as a
 * single-step task that handles no events.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.QuestManager.Tasks
{
    public class AddQuestWeaponTask : AbstractTask
    {
        [SerializeField]
        [SelectiveString("Weapon")]
        private string questWeaponName;
        
        protected override void SetUpTask()
        {
            questReferencesContainer.questManager.EquipQuestWeapon(questWeaponName);
            FinishTask();
        }
    }
}
