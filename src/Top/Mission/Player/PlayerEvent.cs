/*
 * Declares an empty base event type for player changes and empty subclasses, each distinguishing
 * one kind of change only by its type and carrying no data.
 */
using Brarorix.Top.Common.EventController;

namespace Brarorix.Top.Mission.Player
{
    public class PlayerEvent : BaseEvent
    {
    }

    public class PlayerPresenterChangeEvent : PlayerEvent
    {
    }

    public class PlayerHPChangeEvent : PlayerEvent
    {
    }

    public class PlayerDieEvent : PlayerEvent
    {
    }

    public class PlayerStaminaChangeEvent : PlayerEvent
    {
    }

    public class PlayerArmorChangeEvent : PlayerEvent
    {
    }

    public class PlayerChangeWeaponModelEvent : PlayerEvent
    {
    }
}
