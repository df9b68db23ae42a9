/*
 * Extension methods draw random numbers from a System.Random, with an int form and a float form. A
 * separate exit routine reads the Android API level through the Java bridge. On level 26 or higher
 * it moves the current activity's task to the back; on lower levels it calls Application.Quit.
 */
using System;
using UnityEngine;

namespace Brarorix.Top.Common
{
    public static class BrarorixUtils
    {
        /// <summary>
        /// The upper bound is exclusive, as with Random.Next, so Range(1, 4) yields 1, 2 or 3.
        /// </summary>
        public static int Range(this System.Random arg, int from, int to)
        {
            return arg.Next(from, to);
        }

        public static float Range(this System.Random arg, float from, float to)
        {
            // The span is taken in double before scaling: for from 2 and to 5 with NextDouble 0.5,
            // the result is 0.5 * 3 + 2 = 3.5, and 5 itself is not reached because NextDouble
            // stays below 1.
            var distance = (double) to - from;
            var randomness = arg.NextDouble();
            return (float) (randomness * distance + from);
        }

        public static void ApplicationQuit()
        {
            var apiLevel = 0;
            using (var version = new AndroidJavaClass("android.os.Build$VERSION"))
            {
                apiLevel = version.GetStatic<int>("SDK_INT");
            }

            // Level 26 or higher sends the task to the background instead of ending the process.
            if (apiLevel >= 26)
            {
                using (var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                using (var currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    currentActivity.Call<bool>("moveTaskToBack", true);
                }
            }
            else
                Application.Quit();
        }
    }
}
