namespace Brarorix.Top.Global.Stats
{
    /// <summary>
    /// The payload of a StatsRecalculateEvent; it carries no data, the new values are read from
    /// the manager.
    /// </summary>
    public struct StatsRecalculateEventParametrs
    {
    }
}
