/*
 * Quest step that is met by reaching this object's position by any means: setup registers the
 * point with the quest manager, enables distance checking and takes a marker from the pool. A
 * reported distance within radiusPointDetect finishes the task, and both finishing and quest
 * failure return the marker and disable checking. Unlike the driving variant, no vehicle or HP
 * condition applies.
 */
using Brarorix.Top.Mission.QuestManager.Tasks;
using UnityEngine;

namespace Brarorix.Top.Mission.QuestManager.Tasks
{
    public class MoveToTask : AbstractTask
    {
        [SerializeField] private float radiusPointDetect = 1;
        [SerializeField] private GameObject reachPointPrefab;
        private GameObject reachPointGO;

        public override void PointReachDistanceQuestAction(float dist)
        {
            if (dist <= radiusPointDetect)
            {
                questReferencesContainer.poolManager.ReturnToPool(reachPointGO);
                questReferencesContainer.questManager.SetCheckDistanceReachPoint(false);
                FinishTask();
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
