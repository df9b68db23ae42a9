// Stand-in of Firebase Analytics (an analytics service): events, user properties and the user id
// are kept in memory, in the order they were sent; nothing leaves the process.
using System.Collections.Generic;

namespace Firebase.Analytics
{
    /// <summary>One named value sent with an event.</summary>
    public class Parameter
    {
        public string Name { get; }
        public object Value { get; }

        public Parameter(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public Parameter(string name, long value)
        {
            Name = name;
            Value = value;
        }

        public Parameter(string name, double value)
        {
            Name = name;
            Value = value;
        }
    }

    public static class FirebaseAnalytics
    {
        public const string UserPropertySignUpMethod = "sign_up_method";

        /// <summary>An event as it was logged.</summary>
        public class LoggedEvent
        {
            public string Name { get; }
            public Parameter[] Parameters { get; }

            public LoggedEvent(string name, Parameter[] parameters)
            {
                Name = name;
                Parameters = parameters;
            }
        }

        private static readonly object Sync = new object();
        private static readonly List<LoggedEvent> events = new List<LoggedEvent>();
        private static readonly Dictionary<string, string> userProperties = new Dictionary<string, string>();

        public static bool CollectionEnabled { get; private set; }
        public static string UserId { get; private set; }

        /// <summary>A copy of the events logged so far.</summary>
        public static List<LoggedEvent> Events
        {
            get
            {
                lock (Sync)
                {
                    return new List<LoggedEvent>(events);
                }
            }
        }

        /// <summary>A copy of the user properties set so far.</summary>
        public static Dictionary<string, string> UserProperties
        {
            get
            {
                lock (Sync)
                {
                    return new Dictionary<string, string>(userProperties);
                }
            }
        }

        public static void SetAnalyticsCollectionEnabled(bool enabled)
        {
            CollectionEnabled = enabled;
        }

        public static void SetUserProperty(string name, string property)
        {
            lock (Sync)
            {
                userProperties[name] = property;
            }
        }

        public static void SetUserId(string userId)
        {
            UserId = userId;
        }

        public static void LogEvent(string name)
        {
            LogEvent(name, new Parameter[0]);
        }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            lock (Sync)
            {
                events.Add(new LoggedEvent(name, parameters));
            }
        }
    }
}
