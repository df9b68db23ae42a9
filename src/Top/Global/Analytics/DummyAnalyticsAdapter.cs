/*
 * Test adapter that records every call as a formatted line, both in the Unity console and in the
 * static LogList that tests can read. Nothing is sent anywhere, and the parts are logged
 * separately rather than joined into one name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Brarorix.Top.Global.Analytics
{
    public class DummyAnalyticsAdapter : MonoBehaviour, IAnalyticsAdapter
    {
        /// <summary>
        /// Null until Init or ResetLog runs, so any send before either throws; Init on another
        /// instance replaces the list and drops earlier lines.
        /// </summary>
        public static List<string> LogList;

        public static void ResetLog()
        {
            LogList = new List<string>();
        }

        public void Init()
        {
            LogList = new List<string>();
        }

        public void SendEvent(string eventName, string valueName, string value)
        {
            Debug.LogFormat("DummyAnalyticsAdapter: {0}, {1}, {2}", eventName, valueName, value);
            LogList.Add(string.Format("DummyAnalyticsAdapter: {0}, {1}, {2}", eventName, valueName, value));
        }

        public void SendEvent(string eventName, string valueName, int value)
        {
            Debug.LogFormat("DummyAnalyticsAdapter: {0}, {1}, {2}", eventName, valueName, value);
            LogList.Add(string.Format("DummyAnalyticsAdapter: {0}, {1}, {2}", eventName, valueName, value));
        }

        public void SendEventParam(string eventName, string valueName, string value, IDictionary<string, object> eventParameters)
        {
            string msg = string.Format("DummyAnalyticsAdapter: {0}, {1}, {2}\n", eventName, valueName, value);
            // One line per parameter is added after the header, so the stored entry spans several
            // lines.
            foreach (var p in eventParameters)
            {
                msg += p.Key + " = " + p.Value + "\n";
            }

            Debug.Log(msg);
            LogList.Add(msg);
        }

        public void SendEvent(string eventName)
        {
            Debug.LogFormat("DummyAnalyticsAdapter: {0}", eventName);
            LogList.Add(string.Format("DummyAnalyticsAdapter: {0}", eventName));
        }

        public void SetUserProperty(string propName, string value)
        {
            Debug.LogFormat("DummyAnalyticsAdapter: SetUserProperty {0} = {1}", propName, value);
            LogList.Add(string.Format("DummyAnalyticsAdapter: SetUserProperty {0} = {1}", propName, value));
        }
    }
}
