/*
 * A task where the player follows an enemy car along a configured route. Setup passes the waypoint
 * positions to the quest manager, spawns the car, turns on distance checks and highlights the car.
 * Each distance report checks two things: the car's distance to the last waypoint, and the
 * player-to-car distance that is passed in. The car coming within reachLastPointDistance of the
 * last waypoint finishes the task. Losing the car, getting into it, leaving a vehicle, or the
 * player-to-car distance falling outside targetDistance fails the quest. Each of these paths stops
 * distance checks and releases the car.
 */
using Brarorix.Top.Mission.SmartCars;
using UnityEngine;
using System.Collections.Generic;

namespace Brarorix.Top.Mission.QuestManager.Tasks
{
    public class ChaseCarTask : AbstractTask
    {
        [SerializeField]
        [SelectiveString("Vehicle")]
        private string vehicleName;
            
        [SerializeField]
        private Transform spawnPosition;
        
        [SerializeField]
        private Transform[] wayPoints;

        /// <summary>
        /// Allowed player-to-car distance, 1 to 50 by default, with the inspector range limited to
        /// 1 to 200.
        /// </summary>
        [SerializeField]
        [MinMaxRange(1f, 200f)]
        private RangedFloat targetDistance = new RangedFloat(1, 50);

        /// <summary>
        /// The car counts as arrived when its distance to the last waypoint is at or below this
        /// value, for example 3 units by default.
        /// </summary>
        [SerializeField]
        private float reachLastPointDistance = 3;
        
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
            List<Vector3> pointList = new List<Vector3>();
            // Positions are copied as values at setup, so moving a waypoint transform later does
            // not change the route already handed over.
            foreach (var point in wayPoints)
            {
                pointList.Add(point.position);
            }
            questReferencesContainer.questManager.SetQuestWayPoints(pointList);
            
            questReferencesContainer.questManager.SpawnEnemyQuestCarAtPosition(
                vehicleName, npcNames, carBehaviourType, spawnPosition);
            
            questReferencesContainer.questManager.SetCheckDistanceEnemyCar(true);
            
            questReferencesContainer.questManager.HighlightEnemyQuestCar(true);
        }
        
        public override void VehicleWasDestroy(int vehicleID)
        {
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
        
        /// <summary>
        /// Leaving any vehicle fails the quest, whatever the position passed in.
        /// </summary>
        public override void PlayerGetOutVehicleQuestAction(Vector3 pos)
        {
            questReferencesContainer.questManager.SetCheckDistanceEnemyCar(false);
            questReferencesContainer.questManager.ReleaseEnemyQuestCar();
            questReferencesContainer.questManager.FailCurrentQuest();
        }

        public override void PlayerEnemyCarDistanceQuestAction(float dist)
        {
            // wayPoints must have at least one entry, because its last element is read on every
            // distance report.
            Vector3 lastWayPointPosition = wayPoints[wayPoints.Length - 1].position;
            var enemyCarID = questReferencesContainer.questManager.GetIDSpawnedEnemyCar();
            

            var getDistanceResult = questReferencesContainer.smartCarManager.GetDistance(enemyCarID,
                lastWayPointPosition, out float lastWayPointdist);
            
            // A false result from GetDistance is treated as the car no longer being trackable, and
            // the quest fails.
            if (!getDistanceResult)
            {
                questReferencesContainer.questManager.SetCheckDistanceEnemyCar(false);
                questReferencesContainer.questManager.ReleaseEnemyQuestCar();
                questReferencesContainer.questManager.FailCurrentQuest();
            }
            else if (lastWayPointdist <= reachLastPointDistance)
            {
                questReferencesContainer.questManager.SetCheckDistanceEnemyCar(false);
                questReferencesContainer.questManager.ReleaseEnemyQuestCar();
                FinishTask();
            }
            
            // This check is a separate if rather than part of the chain above, so it is evaluated
            // on every report using the player-to-car distance passed in.
            if (!targetDistance.InRange(dist))
            {
                questReferencesContainer.questManager.SetCheckDistanceEnemyCar(false);
                questReferencesContainer.questManager.ReleaseEnemyQuestCar();
                questReferencesContainer.questManager.FailCurrentQuest();
            }
        }
    }
}
