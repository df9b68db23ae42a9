/*
 * Declares the analytics contract: each event is keyed by AnalyticsEventType and can carry a
 * string value, a parameter dictionary, or a single name and value pair. User properties are set
 * separately, with a string name and a string value.
 */
using System.Collections.Generic;
using Brarorix.Injectro.Core;
namespace  Brarorix.Top.Global.Analytics
{
    public interface IAnalyticsManager : IBean, IPostResolved
    {
        void SendEvent(AnalyticsEventType type);
        void SendEvent(AnalyticsEventType type, string eventValue);
        void SendEventParams(AnalyticsEventType type, string eventValue, IDictionary<string, object> parameters);
        void SendEventParams(AnalyticsEventType type, IDictionary<string, object> parameters);
        void SendEventParams(AnalyticsEventType type, string paramName, object paramValue);
        void SetUserProperty(string propName, string value);
    }
}
