/*
 * Instant quest step that asks the quest manager to spawn the named vehicle at spawnPosition with
 * the chosen SmartCarManager behaviour type, then finishes; the transform itself is passed rather
 * than a copied pose.
 */
using Brarorix.Top.Mission.QuestManager.Tasks;
using Brarorix.Top.Mission.SmartCars;
using UnityEngine;

namespace Brarorix.Top.Mission.QuestManager.Tasks
{
    public class SpawnQwestCarTask : AbstractTask
    {
        [SerializeField] [SelectiveString("Vehicle")] private string vehicleName;
        [SerializeField] private SmartCarManager.CarBehaviourType carBehaviourType;
        [SerializeField] private Transform spawnPosition;

        protected override void SetUpTask()
        {
            questReferencesContainer.questManager.SpawnQuestCarAtPosition(vehicleName, carBehaviourType, spawnPosition);
            FinishTask();
        }
    }
}
