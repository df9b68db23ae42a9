/*
 * Time scale contract in which pause, resume and slowdown each name the ITimeScaleChanger making
 * the call.
 */
using Brarorix.Injectro.Core;

namespace Brarorix.Top.Global.TimeScale
{
    public interface ITimeScaleManager : IBean
    {
        void Pause(ITimeScaleChanger changer);
        void Resume(ITimeScaleChanger changer);
        void ReduceTimeScale(ITimeScaleChanger changer);
        bool IsPause();
    }
}
