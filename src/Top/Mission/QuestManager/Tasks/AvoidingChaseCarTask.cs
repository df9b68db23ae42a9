/*
 * A task where the player must get away from an enemy car. Setup spawns the car at the spawn
 * transform using the configured vehicle, NPC names and behaviour, turns on enemy-car distance
 * checks and highlights the car. A distance report at or beyond avoidDistance finishes the task.
 * Destroying that car or getting into it fails the quest instead. On every exit path the distance
 * check is turned off and the car is released first.
 */
using Brarorix.Top.Mission.SmartCars;
using UnityEngine;

namespace Brarorix.Top.Mission.QuestManager.Tasks
{
    public class AvoidingChaseCarTask : AbstractTask
    {
        [SerializeField]
        [SelectiveString("Vehicle")]
        private string vehicleName;
            
        [SerializeField]
        private Transform spawnPosition;
        
        /// <summary>
        /// This is compared with &gt;=, so with the default of 1.0 a reported distance of exactly
        /// 1.0 already counts as escaped.
        /// </summary>
        [SerializeField]
        private float avoidDistance = 1.0f;
        
        [SerializeField]
        [SelectiveString("NPC")]
        private string[] npcNames = new string[] { "DefaultNPC" };
        
        [SerializeField]
        private SmartCarManager.CarBehaviourType carBehaviourType = SmartCarManager.CarBehaviourType.QuestChaseCar;
        
        public override void QuestFail()
        {
            questReferencesContainer.questManager.SetCheckDistanceEnemyCar(false);
            questReferencesContainer.questManager.ReleaseEnemyQuestCar();
        }
        
        protected override void SetUpTask()
        {
            questReferencesContainer.questManager.SpawnEnemyQuestCarAtPosition(
                vehicleName, npcNames, carBehaviourType, spawnPosition);
            
            questReferencesContainer.questManager.SetCheckDistanceEnemyCar(true);
            
            questReferencesContainer.questManager.HighlightEnemyQuestCar(true);
        }
        
        public override void VehicleWasDestroy(int vehicleID)
        {
            // Only the car spawned for this task counts; the destruction of any other vehicle is
            // ignored.
            if (questReferencesContainer.questManager.GetIDSpawnedEnemyCar() == vehicleID)
            {
                questReferencesContainer.questManager.SetCheckDistanceEnemyCar(false);
                questReferencesContainer.questManager.ReleaseEnemyQuestCar();
                questReferencesContainer.questManager.FailCurrentQuest();
            }
        }
        
        public override void PlayerGetInVehicleQuestAction(int idCar, string carName)
        {
            if (questReferencesContainer.questManager.GetIDSpawnedEnemyCar() == idCar)
            {
                questReferencesContainer.questManager.SetCheckDistanceEnemyCar(false);
                questReferencesContainer.questManager.ReleaseEnemyQuestCar();
                questReferencesContainer.questManager.FailCurrentQuest();
            }
        }
        
        public override void PlayerEnemyCarDistanceQuestAction(float dist)
        {
            // The distance check is stopped and the car released before FinishTask, so the end
            // dialog and the Finished callback run after the chase has been torn down.
            if (dist >= avoidDistance)
            {
                questReferencesContainer.questManager.SetCheckDistanceEnemyCar(false);
                questReferencesContainer.questManager.ReleaseEnemyQuestCar();
                FinishTask();
            }
        }
    }
}
