/*
 * Coroutine yield that starts the scene's shared CustomTimer for N rendered frames and waits until
 * the timer reports its end.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.PDOManager.Test
{
    public class CustomWaitFrame : CustomYieldInstruction
    {
        private CustomTimer timer;

        public CustomWaitFrame(float count)
        {
            timer = Object.FindObjectOfType<CustomTimer>();
            timer.StartNewTimer(Wait.Frames, count);
        }

        public override bool keepWaiting => !timer.IsTimerEnd;
    }
}
