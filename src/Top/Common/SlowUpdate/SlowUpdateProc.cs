using System;
using UnityEngine;

namespace Brarorix.Top.Common.SlowUpdate
{
    /// <summary>
    /// Calls an action about once per period, driven by the owner's update calls.
    /// </summary>
    public class SlowUpdateProc
    {
        private readonly Action tick;
        private readonly float period;
        private float elapsed;
        private bool tickOnNextProceed;

        public SlowUpdateProc(Action tick, float period)
        {
            this.tick = tick;
            this.period = period;
        }

        /// <summary>
        /// Adds delta (a negative one means Time.fixedDeltaTime) and ticks once the period has
        /// passed or a tick was asked for.
        /// </summary>
        public void ProceedOnFixedUpdate(float delta = -1f)
        {
            elapsed += delta < 0f ? Time.fixedDeltaTime : delta;

            if (tickOnNextProceed || elapsed >= period)
            {
                CallTick(false);
            }
        }

        /// <summary>
        /// Ticks now, or on the next ProceedOnFixedUpdate when onNextProceed is true; either way
        /// the period starts again from that tick.
        /// </summary>
        public void CallTick(bool onNextProceed)
        {
            if (onNextProceed)
            {
                tickOnNextProceed = true;
                return;
            }

            tickOnNextProceed = false;
            elapsed = 0f;
            tick.Invoke();
        }
    }
}
