/*
 * Singleton component that reports local time and UTC milliseconds since the Unix epoch.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Top.Global.TimeManager
{
    [Singleton]
    public class TimeManager : MonoBehaviour, ITimeManager
    {
        public System.DateTime GetCurrentDateTime()
        {
            return System.DateTime.Now;
        }

        public double GetCurrentUTCUnixMilliseconds()
        {
            // Subtracting the 1970-01-01 DateTime gives elapsed UTC time, and TotalMilliseconds
            // keeps fractional milliseconds.
            return (System.DateTime.UtcNow - new System.DateTime(1970, 1, 1)).TotalMilliseconds;
        }
    }
}
