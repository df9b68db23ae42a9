/*
 * Quest step requiring the player to drive a car to this object's position. SetUpTask fails at
 * once if the player is not driving; otherwise it hands the position to the quest manager, turns
 * on its distance checking and takes a marker from the pool. A distance passed to
 * PointReachDistanceQuestAction that is within radiusPointDetect while the player drives finishes
 * the task. Car HP falling to the threshold, or getting out of the vehicle, fails it. Every exit
 * returns the marker and turns distance checking off.
 */
using Brarorix.Top.Mission.QuestManager.Tasks;
using UnityEngine;

namespace Brarorix.Top.Mission.QuestManager.Tasks
{
    public class DriveToPointTask : AbstractTask
    {
        [SerializeField] private float radiusPointDetect = 1;
        [SerializeField][Range(0, 100)] private int percentHPCarFail = 1;
        [SerializeField] private GameObject reachPointPrefab;
        private GameObject reachPointGO;
        public override void PointReachDistanceQuestAction(float dist)
        {
            if (questReferencesContainer.playerManager.IsPlayerCarDrive() && dist <= radiusPointDetect)
            {
                questReferencesContainer.poolManager.ReturnToPool(reachPointGO);
                questReferencesContainer.questManager.SetCheckDistanceReachPoint(false);
                FinishTask();
            }
        }


        public override void PlayerCarChangeHPQuestAction(float currentHP, float maxHP)
        {
            // Rounded, then clamped, so overheal or negative HP stays within 0 to 100: 50 of 200
            // HP gives 25, which fails when percentHPCarFail is 25 or more.
            var hpPercent = Mathf.RoundToInt((currentHP / maxHP) * 100);
            hpPercent = Mathf.Clamp(hpPercent, 0, 100);
            if (hpPercent <= percentHPCarFail)
            {
                questReferencesContainer.poolManager.ReturnToPool(reachPointGO);
                questReferencesContainer.questManager.SetCheckDistanceReachPoint(false);
                FailTask();
            }
        }


        public override void PlayerGetOutVehicleQuestAction(Vector3 pos)
        {
            questReferencesContainer.poolManager.ReturnToPool(reachPointGO);
            questReferencesContainer.questManager.SetCheckDistanceReachPoint(false);
            FailTask();
        }

        public override void QuestFail()
        {
            questReferencesContainer.poolManager.ReturnToPool(reachPointGO);
            questReferencesContainer.questManager.SetCheckDistanceReachPoint(false);
        }

        protected override void SetUpTask()
        {
            if (!questReferencesContainer.playerManager.IsPlayerCarDrive())
            {
                FailTask();
                return;
            }
            questReferencesContainer.questManager.SetReachPoint(transform.position);
            questReferencesContainer.questManager.SetCheckDistanceReachPoint(true);
            reachPointGO = questReferencesContainer.poolManager.GetFromPool(reachPointPrefab, transform.position, transform.rotation);
        }
    }

}
