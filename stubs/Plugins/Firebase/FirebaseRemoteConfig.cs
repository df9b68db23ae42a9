// Stand-in of Firebase Remote Config (a configuration service): no server is asked. A fetch
// completes at once and brings nothing, so the active config always holds the defaults set on it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Firebase.RemoteConfig
{
    public enum LastFetchStatus
    {
        Success,
        Failure,
        Pending
    }

    public enum FetchFailureReason
    {
        Error,
        Throttled
    }

    /// <summary>The outcome of the last fetch.</summary>
    public class ConfigInfo
    {
        public LastFetchStatus LastFetchStatus { get; internal set; } = LastFetchStatus.Pending;
        public FetchFailureReason LastFetchFailureReason { get; internal set; } = FetchFailureReason.Error;
        public DateTime ThrottledEndTime { get; internal set; } = DateTime.MinValue;
    }

    /// <summary>One config value, kept as text like the service keeps it; a missing key reads as
    /// "", 0, 0.0 and false.</summary>
    public class ConfigValue
    {
        private readonly string text;

        internal ConfigValue(string text)
        {
            this.text = text ?? "";
        }

        public string StringValue => text;

        public long LongValue => long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : 0L;

        public double DoubleValue => double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : 0.0;

        public bool BooleanValue => text == "1" || string.Equals(text, "true", StringComparison.OrdinalIgnoreCase);
    }

    public static class FirebaseRemoteConfig
    {
        private static readonly object Sync = new object();
        private static readonly Dictionary<string, string> defaults = new Dictionary<string, string>();
        private static bool fetchedNotActivated;

        public static ConfigInfo Info { get; } = new ConfigInfo();

        /// <summary>Replaces the defaults; each value is kept as its invariant text.</summary>
        public static void SetDefaults(IDictionary<string, object> defaultValues)
        {
            lock (Sync)
            {
                defaults.Clear();
                foreach (var pair in defaultValues)
                {
                    defaults[pair.Key] = ToText(pair.Value);
                }
            }
        }

        /// <summary>Completes at once with a successful, empty fetch.</summary>
        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            lock (Sync)
            {
                fetchedNotActivated = true;
                Info.LastFetchStatus = LastFetchStatus.Success;
            }

            return Task.CompletedTask;
        }

        /// <summary>True when a fetch had not been activated yet; the fetch brought no values, so
        /// the defaults stay in force.</summary>
        public static bool ActivateFetched()
        {
            lock (Sync)
            {
                var activated = fetchedNotActivated;
                fetchedNotActivated = false;
                return activated;
            }
        }

        public static ConfigValue GetValue(string key)
        {
            lock (Sync)
            {
                return new ConfigValue(defaults.TryGetValue(key, out var text) ? text : "");
            }
        }

        private static string ToText(object value)
        {
            switch (value)
            {
                case null:
                    return "";
                case bool flag:
                    return flag ? "true" : "false";
                case double number:
                    return number.ToString("R", CultureInfo.InvariantCulture);
                case float number:
                    return number.ToString("R", CultureInfo.InvariantCulture);
                case IFormattable formattable:
                    return formattable.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return value.ToString();
            }
        }
    }
}
