// Stand-in of the Unity engine's platform services: the Android bridge (AndroidJavaClass,
// AndroidJavaObject), SystemInfo and Unity Analytics. This is not Android: a Java call reaches no
// Java class and gives the type's default; an analytics event goes nowhere.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        protected readonly string className;

        public FieldType GetStatic<FieldType>(string fieldName) { return default; }
        public ReturnType Call<ReturnType>(string methodName, params object[] args) { return default; }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public static class SystemInfo
    {
        /// <summary>A hex id that stays the same on this machine.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                using (var sha = System.Security.Cryptography.SHA1.Create())
                {
                    var hash = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName));
                    return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
                }
            }
        }
    }
}

namespace UnityEngine.Analytics
{
    public static class AnalyticsEvent
    {
        public static void Custom(string customEventName) { }
    }
}
