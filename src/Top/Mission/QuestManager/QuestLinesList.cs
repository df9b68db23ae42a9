using UnityEngine;

namespace Brarorix.Top.Mission.QuestManager
{
    /// <summary>
    /// Scene object listing the quest lines of the location.
    /// </summary>
    public class QuestLinesList : MonoBehaviour
    {
        public QuestLine[] QuestLines = new QuestLine[0];
    }
}
