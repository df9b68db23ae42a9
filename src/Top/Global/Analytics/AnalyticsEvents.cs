/*
 * Holds the analytics events configured as an asset; AnalyticsManager cleans each entry's strings
 * at start-up and looks entries up by Type.
 */
using UnityEngine;

namespace Brarorix.Top.Global.Analytics
{
    [CreateAssetMenu (fileName="AnalyticsEvents", menuName="Analytics/Events")]
    public class AnalyticsEvents : ScriptableObject
    {
        [SerializeField]
        public AnalyticsEvent[] Events;
    }

    [System.Serializable]
    public class AnalyticsEvent
    {
        public string Name;
        public AnalyticsEventType Type;
        public string EventName;
        public string ValueName;
        public string Value;
    }
}
