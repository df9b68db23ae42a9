using Brarorix.Top.Common.EventController;

namespace Brarorix.Top.Global.SlotsManager
{
    /// <summary>
    /// Raised by SlotsManager after an item has been equipped or unequipped.
    /// </summary>
    public class SlotsEquipmentEvent : BaseEvent
    {
    }

    /// <summary>
    /// The payload of a SlotsEquipmentEvent; it carries no data.
    /// </summary>
    public struct SlotsEquipmentEventParametrs
    {
    }
}
