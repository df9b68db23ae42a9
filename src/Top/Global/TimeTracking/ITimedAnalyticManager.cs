/*
 * Analytics contract with the same two SendEvent shapes as IAnalyticsManager: an
 * AnalyticsEventType, optionally with a string value.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Global.Analytics;

namespace Brarorix.Top.Global.TimeTracking
{
    public interface ITimedAnalyticManager : IBean
    {
        void SendEvent(AnalyticsEventType analyticsEventType);
        void SendEvent(AnalyticsEventType analyticsEventType, string eventValue);
    }
}
