/*
 * One scene component runs a single timer at a time. Rendered frames or seconds are counted in
 * Update and physics steps in FixedUpdate, until the target is reached. Starting a timer replaces
 * the current one, and reading IsTimerEnd consumes the end and returns the timer to idle. The
 * three CustomWait yield instructions share this component, so overlapping waits overwrite each
 * other.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.PDOManager.Test
{
    public enum Wait
    {
        Frames,
        Seconds,
        FixUpdate,
        None
    }
    
    public class CustomTimer : MonoBehaviour
    {
        public bool IsTimerEnd
        {
            get
            {
                // Reading is destructive: it returns true once per finished timer, then clears the
                // flag and sets the type to None so counting stops.
                if (!isTimerEnd) return false;
                isTimerEnd = false;
                waitType = Wait.None;
                return true;

            }
        }

        private bool isTimerEnd;
        private float time;
        private float timeNeed;
        private int framesCount;
        private int framesNeed;
        private int fixUpdateCount;
        private int fixUpdateNeed;
        private Wait waitType = Wait.None;

        /// <summary>
        /// None and unknown values leave the current timer alone. An end flag that was set but
        /// never read is not cleared here, so the next wait reports finished at its first check.
        /// </summary>
        public void StartNewTimer(Wait type, float count)
        {
            switch (type)
            {
                case Wait.Frames:
                    FrameTimerStart(count);
                    break;
                case Wait.Seconds:
                    SecondTimerStart(count);
                    break;
                case Wait.FixUpdate:
                    FixUpdateTimerStart(count);
                    break;
                case Wait.None:
                default:
                    return;
            }
        }

        private void FixUpdateTimerStart(float count)
        {
            // The count is truncated, so 2.9 becomes 2 steps.
            fixUpdateNeed = (int) count;
            fixUpdateCount = 0;
            waitType = Wait.FixUpdate;
        }

        private void SecondTimerStart(float count)
        {
            timeNeed = count;
            time = 0;
            waitType = Wait.Seconds;
        }

        private void FrameTimerStart (float count)
        {
            framesNeed = (int) count;
            framesCount = 0;
            waitType = Wait.Frames;
        }

        private void Update()
        {
            if (isTimerEnd) return;
            switch (waitType)
            {
                case Wait .Frames:
                    framesCount++;
                    // The counter rises before the compare, so a count of 2 ends on the second
                    // Update after the start.
                    if (framesCount >= framesNeed) isTimerEnd = true;
                    return;
                case Wait.Seconds:
                    time += Time.deltaTime;
                    if (time >= timeNeed) isTimerEnd = true;
                    return;
                case Wait.None:
                case Wait.FixUpdate:
                default:
                    return;
            }
        }

        private void FixedUpdate()
        {
            switch (waitType)
            {
                case Wait.FixUpdate:
                    fixUpdateCount++;
                    if (fixUpdateCount >= fixUpdateNeed) isTimerEnd = true;
                    break;
                case Wait.None:
                case Wait.Seconds:
                case Wait.Frames:
                default:
                    return;
            }
        }
    }
}
