// Stand-in of the Unity engine: Debug logging to the console (a debug build), the log event that
// the test framework stand-in listens to, and Application.
using System;
using System.IO;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        /// <summary>
        /// Fixed to true here; Unity returns true only in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild => true;

        /// <summary>
        /// The context argument is never used here; in Unity it ties the message to an object in
        /// the editor console.
        /// </summary>
        private static void Write(LogType type, object message, Object context = null, string stack = null)
        {
            string text = message == null ? "Null" : message.ToString();
            stack = stack ?? (type == LogType.Error ? Environment.StackTrace : "");
            var writer = type == LogType.Log ? Console.Out : Console.Error;
            writer.WriteLine(type == LogType.Log ? text : "[" + type + "] " + text + (type == LogType.Exception ? "\n" + stack : ""));
            Application.RaiseLog(text, stack, type);
        }

        public static void Log(object message) => Write(LogType.Log, message);
        public static void Log(object message, Object context) => Write(LogType.Log, message, context);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogFormat(Object context, string format, params object[] args) => Write(LogType.Log, string.Format(format, args), context);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message, context);
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogWarningFormat(Object context, string format, params object[] args) => Write(LogType.Warning, string.Format(format, args), context);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message, context);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogErrorFormat(Object context, string format, params object[] args) => Write(LogType.Error, string.Format(format, args), context);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, null, exception.StackTrace ?? "");
        public static void LogException(Exception exception, Object context) => LogException(exception);
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
        /// <summary>
        /// These three do nothing here; in the Unity editor they draw in the Scene view or pause
        /// play mode.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f, bool depthTest = true) { }
        public static void Break() { }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event Action quitting;

        internal static void RaiseLog(string text, string stack, LogType type) { logMessageReceived?.Invoke(text, stack, type); }

        /// <summary>Set by Quit; the player stand-in stops running frames when it is, then ends
        /// the application through EngineStandIn.EndApplication.</summary>
        public static bool QuitRequested { get; internal set; }

        public static void Quit() { QuitRequested = true; }
        internal static void RaiseQuitting() { quitting?.Invoke(); }
        /// <summary>
        /// The exit code is ignored here; Unity uses it as the exit code of the player process.
        /// </summary>
        public static void Quit(int exitCode) { Quit(); }

        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static bool isMobilePlatform => false;
        public static bool isFocused => true;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string version => "1.0";
        public static string productName => "Top";
        public static string identifier => "com.brarorix.top";
        public static string companyName => "Brarorix";
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Data");
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string persistentDataPath
        {
            get
            {
                // Unity uses a per-user folder for the platform; this stub reads an environment
                // variable or falls back to a folder under the temp path, and creates the folder
                // on every read.
                var path = Environment.GetEnvironmentVariable("TOP_PERSISTENT_DATA") ?? Path.Combine(Path.GetTempPath(), "Top-persistent");
                Directory.CreateDirectory(path);
                return path;
            }
        }
        public static string temporaryCachePath => Path.GetTempPath();
        public static NetworkReachability internetReachability => NetworkReachability.NotReachable;

        /// <summary>Opening a page needs a browser; the player stand-in only records the address.</summary>
        public static string LastOpenedURL { get; private set; }
        public static void OpenURL(string url) { LastOpenedURL = url; }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum SystemLanguage { Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8, Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42 }
}
