/*
 * Shared base for adapters that turn the manager's event name, value name and value into one
 * underscore-joined event name. Parameter and user-property calls do nothing unless a subclass
 * overrides them.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Brarorix.Top.Global.Analytics
{
    public abstract class BaseAnalyticsAdapter : MonoBehaviour, IAnalyticsAdapter
    {
        private const string Separator = "_";

        private readonly StringBuilder sb = new StringBuilder();

        public abstract void Init();

        public abstract void SendEvent(string eventName);
        public abstract void SendEvent(string eventName, string valueName, string value);
        public abstract void SendEvent(string eventName, string valueName, int value);

        public virtual void SendEventParam(string eventName, string valueName, string value,
                IDictionary<string, object> eventParameters)
        {
        }

        public virtual void SetUserProperty(string propName, string value)
        {
        }

        /// <summary>
        /// An empty value name and an empty string value are skipped: ("level", "", "3") gives
        /// "level_3". Non-string values are always appended, and null is not a string, so it leaves
        /// a trailing "_".
        /// </summary>
        protected string ConcatEventName(string eventName, string valueName, object value)
        {
            sb.Clear();
            sb.Append(eventName);

            if (!string.IsNullOrEmpty(valueName))
            {
                sb.Append(Separator)
                    .Append(valueName);
            }

            if (!(value is string) || !string.IsNullOrEmpty((string)value))
            {
                sb.Append(Separator)
                    .Append(value);
            }

            return sb.ToString();
        }
    }
}
