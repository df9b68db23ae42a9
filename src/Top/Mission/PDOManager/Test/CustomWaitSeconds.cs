/*
 * Coroutine yield that starts the scene's shared CustomTimer for N seconds and waits until the
 * timer reports its end.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.PDOManager.Test
{
    public class CustomWaitSeconds : CustomYieldInstruction
    {
        private CustomTimer timer;

        public CustomWaitSeconds(float count)
        {
            timer = Object.FindObjectOfType<CustomTimer>();
            timer.StartNewTimer(Wait.Seconds, count);
        }

        public override bool keepWaiting => !timer.IsTimerEnd;
    }
}
