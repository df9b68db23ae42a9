/*
 * Marker event types with no members of their own; listeners register for them on the sector
 * manager to hear about sector activation and deactivation.
 */
using Brarorix.Top.Common.EventController;
using UnityEngine;

namespace Brarorix.Top.Common.SectorManager
{
    public class SectorEvent : BaseEvent
    {
    }

    public class SectorActivateEvent : SectorEvent
    {
    }

    public class SectorDeactivateEvent : SectorEvent
    {
    }
}
