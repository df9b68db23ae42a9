// Stand-in of Unity's test framework: LogAssert. While a [UnityTest] runs, an error, assert or
// exception log fails the test unless it was expected or ignoreFailingMessages is set; an
// expected message that never comes fails it too.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using NUnit.Framework;

namespace UnityEngine.TestTools
{
    public static class LogAssert
    {
        private class Expectation { public LogType Type; public string Message; public Regex Pattern; }

        private static readonly List<Expectation> expected = new List<Expectation>();
        private static readonly List<string> unexpected = new List<string>();
        private static bool listening;

        public static bool ignoreFailingMessages { get; set; }

        public static void Expect(LogType type, string message) { expected.Add(new Expectation { Type = type, Message = message }); }
        public static void Expect(LogType type, Regex message) { expected.Add(new Expectation { Type = type, Pattern = message }); }

        public static void NoUnexpectedReceived()
        {
            if (unexpected.Count > 0)
            {
                var text = string.Join("\n", unexpected);
                unexpected.Clear();
                Assert.Fail("Unhandled log message: " + text);
            }
        }

        internal static void Begin()
        {
            expected.Clear();
            unexpected.Clear();
            ignoreFailingMessages = false;
            // Logs are watched only between Begin and End or Abort, which only the UnityTest
            // command calls; Unity's runner also fails a plain [Test] on an unexpected error log.
            if (!listening) { Application.logMessageReceived += OnLog; listening = true; }
        }

        internal static void End()
        {
            Stop();
            var missing = expected.ToList();
            expected.Clear();
            NoUnexpectedReceived();
            if (missing.Count > 0)
            {
                Assert.Fail("Expected log did not appear: " + string.Join(", ", missing.Select(e => "[" + e.Type + "] " + (e.Message ?? e.Pattern.ToString()))));
            }
        }

        internal static void Abort() { Stop(); expected.Clear(); unexpected.Clear(); }

        private static void Stop()
        {
            if (listening) { Application.logMessageReceived -= OnLog; listening = false; }
            ignoreFailingMessages = false;
        }

        private static void OnLog(string condition, string stackTrace, LogType type)
        {
            var match = expected.FirstOrDefault(e => e.Type == type && (e.Message != null ? e.Message == condition : e.Pattern.IsMatch(condition)));
            if (match != null) { expected.Remove(match); return; }
            if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
            {
                if (!ignoreFailingMessages) unexpected.Add("[" + type + "] " + condition);
            }
        }
    }
}
