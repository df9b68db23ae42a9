/*
 * Helpers that report failures to the Unity log and return 1 for a failure and 0 otherwise, so a
 * caller can add up the results.
 */
using System;
using UnityEngine;

namespace Brarorix.Injectro.Test
{
    public class Utils
    {
        public class InjectroTestException : Exception
        {
            public InjectroTestException() { }
            public InjectroTestException(string message) : base(message) { }
            public InjectroTestException(string message, Exception innerException) : base(message, innerException) { }
        }

        /// <summary>
        /// Runs action and catches any exception: it logs an error and the exception wrapped in
        /// InjectroTestException, then returns 1. If no exception is thrown it returns 0, so the
        /// results of several Test calls add up to the number of failures.
        /// </summary>
        public static int Test(string testName, Action action)
        {
            int failedCount = 0;
            try
            {
                action.Invoke();
            }
            catch (System.Exception e)
            {
                string message = string.Format("FAILED Test: \"{0}\",  with exception", testName);
                Debug.LogError(message);
                Debug.LogException(new InjectroTestException(message, e));
                failedCount += 1;
            }
            return failedCount;
        }

        /// <summary>
        /// Logs only when condition is false, and then returns 1; a true condition returns 0.
        /// </summary>
        public static int Assert(bool condition, string reasonMessage)
        {
            if (!condition)
                Debug.LogError(string.Format("FAILED, reason: \"{0}\"", reasonMessage));

            return condition ? 0 : 1;
        }
    }
}
