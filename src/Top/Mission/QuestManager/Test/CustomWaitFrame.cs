/*
 * Test-only yield instructions that wait a number of frames or seconds using one TimerForTest
 * component found in the scene. Each instruction's constructor starts a new timer on that shared
 * component, and keepWaiting polls IsTimerEnd. The first read of IsTimerEnd that returns true also
 * resets the timer to idle. Update advances whichever kind of wait is active and sets the end flag
 * once the target is reached.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.QuestManager.Test
{
    public class TimerForTest : MonoBehaviour
    {
        private bool isTimerEnd;
        
        /// <summary>
        /// Reading this consumes the result: the first read after the timer ends returns true and
        /// returns the timer to Wait.None, and later reads return false.
        /// </summary>
        public bool IsTimerEnd
        {
            get
            {
                if (isTimerEnd)
                {
                    isTimerEnd = false;
                    waitType = Wait.None;
                    return true;
                }
                return false;
            }
        }
        
        private float time;
        private float timeNeed;
        private int framesCount;
        private int framesNeed;
        
        private Wait waitType;

        public void StartNewTimer(Wait type, float count)
        {
            switch (type)
            {
                case Wait.Seconds:
                    SecondTimerStart(count);
                    return;
                // Any other Wait value, such as None, leaves the timer unchanged.
                case Wait.Frames:
                    FrameTimerStart(count);
                    return;
            }
        }

        private void SecondTimerStart(float count)
        {
            timeNeed = count;
            time = 0;
            waitType = Wait.Seconds;
        }
        
        private void FrameTimerStart(float count)
        {
            // The count is truncated toward zero, so 2.7 waits for 2 frames.
            framesNeed = (int) count;
            framesCount = 0;
            waitType = Wait.Frames;
        }

        private void Update()
        {
            if (isTimerEnd)
                return;
           // With waitType None nothing advances, so an idle timer never ends by itself.
           switch (waitType)
           {
               case Wait.Seconds:
                   time += Time.deltaTime;
                   if(time >= timeNeed)
                       isTimerEnd = true;
                   return;
               case Wait.Frames:
                   // Counts one per Update call, so with framesNeed 2 the end flag is set on the
                   // second Update after the start.
                   framesCount++;
                   if(framesCount >= framesNeed)
                       isTimerEnd = true;
                   return;
           }
        }
    }

    public class CustomWaitFrame : CustomYieldInstruction
    {
        private TimerForTest timer;
        
        public override bool keepWaiting => !timer.IsTimerEnd;
        
        public CustomWaitFrame(float count)
        {
            // Needs a TimerForTest in the loaded scene; every instruction shares that one
            // component, so a new wait replaces a running one.
            timer = GameObject.FindObjectOfType<TimerForTest>();
            timer.StartNewTimer(Wait.Frames, count);
        }
    }
    
    public class CustomWaitSeconds : CustomYieldInstruction
    {
        private TimerForTest timer;
        
        public override bool keepWaiting => !timer.IsTimerEnd;
        
        public CustomWaitSeconds(float count)
        {
            timer = GameObject.FindObjectOfType<TimerForTest>();
            timer.StartNewTimer(Wait.Seconds, count);
        }
    }
}
