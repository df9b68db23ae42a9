/*
 * Quest step requiring the player to leave the vehicle at this object's position. Setup passes the
 * position to the quest manager, turns on distance checking and takes a marker from the pool.
 * Getting out anywhere settles the task at once: within radiusPointDetect of the position it
 * finishes, and farther away it fails. Car HP at or below percentHPCarFail also fails it, and
 * every exit returns the marker and disables distance checking. Unlike the driving step, setup
 * does not check that the player is in a car.
 */
using Brarorix.Top.Mission.QuestManager.Tasks;
using UnityEngine;

namespace Brarorix.Top.Mission.QuestManager.Tasks
{
    public class GetOutToPointTask : AbstractTask
    {
        [SerializeField] private float radiusPointDetect = 1;
        [SerializeField] [Range(0, 100)] private int percentHPCarFail = 1;
        [SerializeField] private GameObject reachPointPrefab;
        private GameObject reachPointGO;
        public override void PlayerCarChangeHPQuestAction(float currentHP, float maxHP)
        {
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
            // Measured from where the player got out: with the default radius 1, getting out 0.8
            // units away finishes, while 1.5 units fails.
            var dist = Vector3.Distance(transform.position, pos);
            if (dist <= radiusPointDetect)
            {
                questReferencesContainer.poolManager.ReturnToPool(reachPointGO);
                questReferencesContainer.questManager.SetCheckDistanceReachPoint(false);
                FinishTask();
            }
            else
            {
                questReferencesContainer.poolManager.ReturnToPool(reachPointGO);
                questReferencesContainer.questManager.SetCheckDistanceReachPoint(false);
                FailTask();
            }
        }

        public override void QuestFail()
        {
            questReferencesContainer.poolManager.ReturnToPool(reachPointGO);
            questReferencesContainer.questManager.SetCheckDistanceReachPoint(false);
        }

        protected override void SetUpTask()
        {
            questReferencesContainer.questManager.SetReachPoint(transform.position);
            questReferencesContainer.questManager.SetCheckDistanceReachPoint(true);
            reachPointGO = questReferencesContainer.poolManager.GetFromPool(reachPointPrefab, transform.position, transform.rotation);
        }
    }
}
