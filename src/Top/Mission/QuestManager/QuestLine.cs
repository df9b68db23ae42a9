using Brarorix.Top.Common.Map;
using Brarorix.Top.Mission.QuestManager.QuestSupportElements;
using UnityEngine;

namespace Brarorix.Top.Mission.QuestManager
{
    /// <summary>
    /// An ordered chain of quests. It offers the first quest that is not finished yet (a
    /// repeatable one stays on offer) and marks its start point with a pooled marker.
    /// </summary>
    public class QuestLine : MonoBehaviour
    {
        [SerializeField]
        private Quest[] quests = new Quest[0];
        [SerializeField]
        private GameObject startPointPrefab;
        [SerializeField]
        private Sprite questLineImage;
        [SerializeField]
        private MapIconType mapIcon;

        private QuestReferencesContainer references;
        private GameObject startPointInstance;

        public Sprite QuestLineImage => questLineImage;
        public MapIconType MapIcon => mapIcon;

        public void InitQuestLine(QuestReferencesContainer refs)
        {
            references = refs;
        }

        /// <summary>
        /// The start point is the quest's QuestStartPointMark, or the quest object itself without
        /// one. Gives a null quest when the line has nothing to offer.
        /// </summary>
        public void ActivateQuestStartPoints(out Vector3 position, out Quest available)
        {
            DeactivateQuestStartPoints();

            position = Vector3.zero;
            available = null;
            for (int i = 0; i < quests.Length; i++)
            {
                var quest = quests[i];
                if (quest.IsRepeatable || !references.questManager.IsQuestFinished(quest.GetQuestId()))
                {
                    available = quest;
                    break;
                }
            }

            if (available == null)
            {
                return;
            }

            var mark = available.GetComponentInChildren<QuestStartPointMark>(true);
            Transform startPoint = mark != null ? mark.transform : available.transform;
            position = startPoint.position;

            if (startPointPrefab != null)
            {
                startPointInstance = references.poolManager.GetFromPool(startPointPrefab, startPoint.position, startPoint.rotation);
            }
        }

        public void DeactivateQuestStartPoints()
        {
            if (startPointInstance != null)
            {
                references.poolManager.ReturnToPool(startPointInstance);
                startPointInstance = null;
            }
        }
    }
}
