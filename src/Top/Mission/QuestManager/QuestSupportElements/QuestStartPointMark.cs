/*
 * Empty MonoBehaviour with no fields or methods; it carries nothing beyond its type.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.QuestManager.QuestSupportElements
{
    public class QuestStartPointMark : MonoBehaviour
    {
    }
}
