/*
 * Sends the manager's events to Firebase Analytics, building names with ConcatEventName and
 * converting event parameters to Firebase parameters. Init checks Firebase's dependencies and,
 * when they are missing, asks Firebase to fix them and finishes setup in a task continuation, so
 * InitializeFirebase may run after Init returns.
 */
using Firebase;
using Firebase.Analytics;
using System.Collections.Generic;
using UnityEngine;

namespace Brarorix.Top.Global.Analytics
{
    public class FirebaseAnalyticsAdapter : BaseAnalyticsAdapter
    {
        /// <summary>
        /// Starts as unavailable and is only set to Available by a successful check in Init.
        /// </summary>
        private DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;

        public override void Init()
        {
            dependencyStatus = FirebaseApp.CheckDependencies();
            if (dependencyStatus != DependencyStatus.Available)
            {
                // ContinueWith with no scheduler runs the recheck on a thread-pool thread, not
                // necessarily Unity's main thread.
                FirebaseApp.FixDependenciesAsync()
                    .ContinueWith(task =>
                    {
                        dependencyStatus = FirebaseApp.CheckDependencies();
                        if (dependencyStatus == DependencyStatus.Available)
                        {
                            InitializeFirebase();
                        }
                        else
                        {
                            Debug.Log("Could not resolve all Firebase dependencies: " + dependencyStatus);
                        }
                    });
            }
            else
            {
                InitializeFirebase();
            }
        }

        public override void SetUserProperty(string propName, string value)
        {
            FirebaseAnalytics.SetUserProperty(propName, value);
        }

        public override void SendEvent(string eventName, string valueName, int value)
        {
            // The int is boxed into ConcatEventName, where non-strings are always appended, so
            // ("name", "x", 0) still gives "name_x_0".
            FirebaseAnalytics.LogEvent(ConcatEventName(eventName, valueName, value));
        }

        public override void SendEvent(string eventName, string valueName, string value)
        {
            FirebaseAnalytics.LogEvent(ConcatEventName(eventName, valueName, value));
        }

        public override void SendEvent(string eventName)
        {
            FirebaseAnalytics.LogEvent(eventName);
        }

        public override void SendEventParam(string eventName, string valueName, string value,
                IDictionary<string, object> eventParameters)
        {
            // Only string, int, long, float and double values are converted, with int widened to
            // long and float to double. Any other type leaves its slot null, and a null value
            // throws at GetType.
            Parameter[] ps = new Parameter[eventParameters.Count];
            int i = 0;
            foreach (var p in eventParameters)
            {
                object val = p.Value;
                System.Type t = p.Value.GetType();

                if (t == typeof(string))
                {
                    ps[i] = new Parameter(p.Key, (string)val);
                }
                if (t == typeof(int))
                {
                    ps[i] = new Parameter(p.Key, (long)(int)val);
                }
                if (t == typeof(long))
                {
                    ps[i] = new Parameter(p.Key, (long)val);
                }
                if (t == typeof(float))
                {
                    ps[i] = new Parameter(p.Key, (double)(float)val);
                }
                if (t == typeof(double))
                {
                    ps[i] = new Parameter(p.Key, (double)val);
                }
                i++;
            }

            FirebaseAnalytics.LogEvent(ConcatEventName(eventName, valueName, value), ps);
        }

        private void InitializeFirebase()
        {
            Debug.Log("Enabling data collection.");
            FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);

            Debug.Log("Set user properties.");
            // Sets the sign-up method property to the fixed text "Google" and uses Unity's device
            // identifier as the Firebase user ID.
            FirebaseAnalytics.SetUserProperty(FirebaseAnalytics.UserPropertySignUpMethod, "Google");
            FirebaseAnalytics.SetUserId(SystemInfo.deviceUniqueIdentifier);
        }
    }
}
