/*
 * Sends events to Unity Analytics as custom events named by ConcatEventName. It overrides neither
 * parameter events nor user properties, so the base no-ops drop those calls.
 */
using UnityEngine.Analytics;

namespace Brarorix.Top.Global.Analytics
{
    public class UnityAnalyticsAdapter : BaseAnalyticsAdapter
    {
        public override void Init()
        {
        }

        public override void SendEvent(string eventName, string valueName, string value)
        {
            UnityEngine.Analytics.AnalyticsEvent.Custom(ConcatEventName(eventName, valueName, value));
        }

        public override void SendEvent(string eventName, string valueName, int value)
        {
            UnityEngine.Analytics.AnalyticsEvent.Custom(ConcatEventName(eventName, valueName, value));
        }

        public override void SendEvent(string eventName)
        {
            UnityEngine.Analytics.AnalyticsEvent.Custom(eventName);
        }
    }
}
