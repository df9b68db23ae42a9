/*
 * Declares an event type that adds no members to BaseEvent.
 */
using Brarorix.Top.Common.EventController;

namespace Brarorix.Top.Global.IAP
{
    public class IAPResultEvent : BaseEvent
    {
    }
}
