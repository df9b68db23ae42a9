/*
 * Coroutine yield that starts the scene's shared CustomTimer for N physics steps and waits until
 * the timer reports its end.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.PDOManager.Test
{
    public class CustomWaitFixUpdate : CustomYieldInstruction
    {
        private CustomTimer timer;

        public CustomWaitFixUpdate(float count)
        {
            timer = Object.FindObjectOfType<CustomTimer>();
            timer.StartNewTimer(Wait.FixUpdate, count);
        }

        public override bool keepWaiting => !timer.IsTimerEnd;
    }
}
