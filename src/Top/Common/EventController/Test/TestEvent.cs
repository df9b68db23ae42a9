namespace Brarorix.Top.Common.EventController.Test
{
    /// <summary>
    /// Event type of the event controller tests.
    /// </summary>
    public class TestEvent : BaseEvent
    {
    }
}
