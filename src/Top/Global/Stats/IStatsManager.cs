/*
 * Stats contract: float values and modifiers are looked up by a string stat type, and it is the
 * event controller for StatsRecalculateEvent.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;

namespace Brarorix.Top.Global.Stats
{
    public interface IStatsManager : IBean, IEventController<StatsRecalculateEvent, StatsRecalculateEventParametrs>
    {
        float GetStatValue(string statType);
        float GetStatModifiers(string statType);
    }
}
