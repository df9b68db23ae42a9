/*
 * Controls Unity's global Time.timeScale for several callers at once, each identified by an
 * ITimeScaleChanger. A caller can pause (scale 0) or slow the game (scale 0.5). A pause always
 * takes priority over a slow-down, and the scale returns to 1 only after every registered changer
 * has resumed. PostResolved should run before the other calls so the cached scale matches the
 * engine.
 */
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Top.Global.TimeScale
{
    [Singleton]
    public class TimeScaleManager : MonoBehaviour, ITimeScaleManager, IPostResolved
    {
        /// <summary>
        /// Holds every changer currently lowering the scale. pausers is the subset that paused, and
        /// both lists may hold duplicates.
        /// </summary>
        private readonly List<ITimeScaleChanger> changers = new List<ITimeScaleChanger>();
        private readonly List<ITimeScaleChanger> pausers = new List<ITimeScaleChanger>();
        private float currentTimeScale = 1f;
        private float reduceTimeScale = 0.5f;
        private bool isPause;

        public void PostResolved()
        {
            currentTimeScale = Time.timeScale;
            // Derives the pause flag from the engine's scale at startup, since a scene may already
            // start at zero.
            isPause = currentTimeScale == 0f;
        }

        public void Pause(ITimeScaleChanger changer)
        {
            changers.Add(changer);
            pausers.Add(changer);
            ChangeTimeScale(0f);
            isPause = true;
        }

        public void Resume(ITimeScaleChanger changer)
        {
            // List.Remove drops only one occurrence, so a changer registered twice needs two
            // Resume calls. An unknown changer removes nothing but still triggers the
            // re-evaluation below.
            if (changers.Contains(changer))
            {
                changers.Remove(changer);
                pausers.Remove(changer);
            }

            // Remaining changers that only reduced speed keep the reduced scale.
            if (changers.Count == 0)
            {
                ChangeTimeScale(1f);
                isPause = false;
            }
            else if (pausers.Count == 0)
            {
                ChangeTimeScale(reduceTimeScale);
                isPause = false;
            }
        }
        
        public void ReduceTimeScale(ITimeScaleChanger changer)
        {
            changers.Add(changer);
            // A reduce issued during a pause leaves the game paused.
            if (pausers.Count == 0)
            {
                ChangeTimeScale(reduceTimeScale);
            }
        }
        
        public bool IsPause()
        {
            return isPause;
        }
        
        private void ChangeTimeScale(float value)
        {
            // Skips the engine write for an unchanged value. Writes to Time.timeScale made outside
            // this class are not tracked, so the cache can go stale.
            if (currentTimeScale == value)
            {
                return;
            }
            
            Time.timeScale = value;
            currentTimeScale = value;
        }
    }
}
