/*
 * Pause event types raised by CanvasManager: activate when the global menu opens, deactivate when
 * the scene view returns.
 */
using Brarorix.Top.Common.EventController;

namespace Brarorix.Top.Global.CanvasManager
{
    public class PauseEvent : BaseEvent
    {
        public PauseEvent() : base() { }
    }

    public class PauseActivateEvent : PauseEvent
    {
        public PauseActivateEvent() : base() { }
    }

    public class PauseDeactivateEvent : PauseEvent
    {
        public PauseDeactivateEvent() : base() { }
    }
}
