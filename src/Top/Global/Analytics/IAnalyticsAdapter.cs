/*
 * Internal analytics backend contract with Init and user properties. Events are sent bare, with a
 * string or int value, or with a string value plus a parameter dictionary.
 */
using System.Collections.Generic;

namespace Brarorix.Top.Global.Analytics
{
    internal interface IAnalyticsAdapter 
    {
        void Init();
        void SetUserProperty(string propName, string value);
        void SendEvent(string eventName, string valueName, string value);
        void SendEvent(string eventName, string valueName, int value);
        void SendEventParam(string eventName, string valueName, string value, IDictionary<string, object> eventParameters);
        void SendEvent(string eventName);
    }
}
