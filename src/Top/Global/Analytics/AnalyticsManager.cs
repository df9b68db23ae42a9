/*
 * Routes analytics calls from the game to every analytics adapter attached to the same GameObject.
 * On PostResolved it cleans the configured event strings, indexes them by event type, initializes
 * the adapters and sends the session-start and retention events. After that, SendEvent and
 * SendEventParams look an event type up in the index and pass the resulting names to each adapter.
 * The adapters array is only filled in PostResolved, so no send may happen before it. Retention
 * progress is kept in the preference manager so each day count is reported once.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Global.LoadScene;
using Brarorix.Top.Global.Preference;
using Brarorix.Top.Global.TimeManager;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Brarorix.Top.Global.Analytics
{
    [Singleton, PostResolveDependency(
        typeof(ILoadSceneManager), typeof(ITimeManager), typeof(IPreferenceManager))]
    public class AnalyticsManager : MonoBehaviour, IAnalyticsManager, IPostResolved, IBean
    {
        #region 
        /// <summary>
        /// One entry per event type; Add in PostResolved throws on a second asset entry with the
        /// same Type.
        /// </summary>
        readonly IDictionary<AnalyticsEventType, AnalyticsEvent> eventDictionary
            = new Dictionary<AnalyticsEventType, AnalyticsEvent>();

        /// <summary>
        /// Reused by the single-parameter SendEventParams, which clears it on each call, so
        /// adapters get the same instance every time and should read it during the call.
        /// </summary>
        readonly IDictionary<string, object> tempParamDict = new Dictionary<string, object>();

        /// <summary>
        /// Anything other than ASCII letters, digits and underscore is stripped, so "Level-1 Done"
        /// becomes "Level1Done".
        /// </summary>
        readonly Regex nonAlphanumeric = new Regex("[^a-zA-Z0-9_]");

        /// <summary>
        /// The adapters join name, value name and value with two separators into one event name,
        /// which Firebase takes up to 40 characters long: 18 + 1 + 10 + 1 + 10.
        /// </summary>
        const int EventNameMaxLength = 18;
        const int ValueNameMaxLength = 10;
        const int ValueMaxLength = 10;

        /// <summary>
        /// Maps whole days since first open to the retention event reported on that day; other day
        /// counts have no dedicated event.
        /// </summary>
        static Dictionary<int, AnalyticsEventType> retentions = new Dictionary<int, AnalyticsEventType>
        {
            { 0, AnalyticsEventType.RetentionDay0 },
            { 1, AnalyticsEventType.RetentionDay1 },
            { 7, AnalyticsEventType.RetentionDay7 },
            { 30, AnalyticsEventType.RetentionDay30 },
        };

        /// <summary>
        /// FixValue results are written back into these event objects, so the asset's entries are
        /// changed in place.
        /// </summary>
        [SerializeField]
        private AnalyticsEvents analyticsEvents;
        [Inject]
        private IPreferenceManager preferenceManager;
        [Inject]
        private ITimeManager timeManager;

        private IAnalyticsAdapter[] adapters;
        private bool isTimeTrackerInited;
        #endregion

        public void PostResolved()
        {
            if (analyticsEvents == null || analyticsEvents.Events == null)
            {
                throw new FileNotFoundException("AnalyticsEvents scriptableObject is missing or .Events are null");
            }

            foreach (var e in analyticsEvents.Events)
            {
                e.EventName = FixValue(e.EventName, EventNameMaxLength);
                e.ValueName = FixValue(e.ValueName, ValueNameMaxLength);
                e.Value = FixValue(e.Value, ValueMaxLength);

                eventDictionary.Add(e.Type, e);
            }
            adapters = GetComponents<IAnalyticsAdapter>();
            foreach (var adapter in adapters)
            {
                adapter.Init();
            }
            SendEvent(AnalyticsEventType.SessionStart);
            ProceedRetentionEvents();
        }

        public void SendEvent(AnalyticsEventType type)
        {
            SendEvent(type, string.Empty);
        }

        public void SendEvent(AnalyticsEventType type, string eventValue)
        {
            if (type == AnalyticsEventType.Disabled)
            {
                return;
            }

            // Throws KeyNotFoundException if the asset has no entry for this type. eventValue is
            // appended after cleaning, so it is not stripped or truncated.
            AnalyticsEvent e = eventDictionary[type];

            SendEvent(e.EventName, e.ValueName, e.Value + eventValue);
        }

        public void SendEventParams(AnalyticsEventType type, string paramName, object paramValue)
        {
            tempParamDict.Clear();
            tempParamDict.Add(paramName, paramValue);
            SendEventParams(type, tempParamDict);
        }

        public void SendEventParams(AnalyticsEventType type, IDictionary<string, object> parameters)
        {
            SendEventParams(type, string.Empty, parameters);
        }

        public void SendEventParams(AnalyticsEventType type, string eventValue, IDictionary<string, object> parameters)
        {
            if (type == AnalyticsEventType.Disabled)
            {
                return;
            }

            AnalyticsEvent e = eventDictionary[type];

            string eventName = e.EventName;
            if (string.IsNullOrEmpty(eventName))
            {
                return;
            }

            // Unlike SendEvent, an empty ValueName is still passed on, and the adapter decides how
            // to build the name.
            ForEachAdapter(adapter => adapter.SendEventParam(eventName, e.ValueName, e.Value + eventValue, parameters));
        }

        public void SetUserProperty(string propName, string value)
        {
            if (string.IsNullOrEmpty(propName) || string.IsNullOrEmpty(value))
            {
                return;
            }

            ForEachAdapter(adapter => adapter.SetUserProperty(propName, value));
        }

        private void ProceedRetentionEvents()
        {
            DateTime currentDateTime = timeManager.GetCurrentDateTime();

            DateTime firstOpenDateTime = preferenceManager.LoadValue("FirstOpenDateTime", currentDateTime);
            // Equal only when the default was returned, i.e. no first-open time is saved yet, so
            // the first launch saves it and sets the open time property.
            if (firstOpenDateTime.Equals(currentDateTime))
            {
                preferenceManager.SaveValue("FirstOpenDateTime", currentDateTime);
                SetUserProperty("top_open_time", Math.Truncate(timeManager.GetCurrentUTCUnixMilliseconds()).ToString());
            }
            // -1 means no retention day has been reported yet, so day 0 on the first launch counts
            // as new.
            int getSavedDay = preferenceManager.LoadValue("RetentionDaySent", -1);
            // Whole days only: 47 hours after first open gives 1.
            int sinceFirst = (currentDateTime - firstOpenDateTime).Days;

            // Reports each day count at most once and only when it grows: the first launch gives 0
            // > -1 and sends RetentionDay0, a later launch the same day gives 0 > 0 and sends
            // nothing, and day 3 sends only RetentionUserReturn. A day in the table that passes
            // without a launch is never reported.
            if(sinceFirst > getSavedDay)
            {
                AnalyticsEventType eventType;
                if (retentions.TryGetValue(sinceFirst, out eventType))
                {
                    SendEvent(eventType);
                }

                if (sinceFirst > 0)
                {
                    SendEvent(AnalyticsEventType.RetentionUserReturn);
                }

                preferenceManager.SaveValue("RetentionDaySent", sinceFirst);
            }
        }

        private void SendEvent(string eventName, string valueName, string value)
        {
            if (string.IsNullOrEmpty(eventName))
            {
                return;
            }

            // Without a value name, the configured Value and any appended value are dropped.
            if (string.IsNullOrEmpty(valueName))
            {
                ForEachAdapter(adapter => adapter.SendEvent(eventName));
                return;
            }

            ForEachAdapter(adapter => adapter.SendEvent(eventName, valueName, value));
        }

        private void ForEachAdapter(Action<IAnalyticsAdapter> action)
        {
            foreach (IAnalyticsAdapter adapter in adapters)
            {
                action(adapter);
            }
        }

        private string EscapeNonAlphanumeric(string str)
        {
            return nonAlphanumeric.Replace(str, "");
        }

        /// <summary>
        /// Null becomes empty; longer strings are logged as an error and cut, so
        /// "LevelComplete_Tutorial" (22 characters) with a max of 18 becomes "LevelComplete_Tuto".
        /// </summary>
        private string MaxLength(string str, int maxLen)
        {
            if (str != null && str.Length > maxLen)
            {
                Debug.LogErrorFormat("Analytic value [{0}] length is {1}, but max is {2}", str, str.Length, maxLen);
            }

            return str == null ? string.Empty : str.Substring(0, Math.Min(maxLen, str.Length));
        }

        private string FixValue(string str, int maxLen)
        {
            return str == null ? string.Empty : MaxLength(EscapeNonAlphanumeric(str.Trim()), maxLen);
        }
    }
}
