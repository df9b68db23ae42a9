namespace Brarorix.Top.Global.TimeScale
{
    /// <summary>
    /// Marks an object that may pause, slow or resume time through ITimeScaleManager; the manager
    /// keeps one request per changer.
    /// </summary>
    public interface ITimeScaleChanger
    {
    }
}
