/*
 * Marker event types: one is raised when the level goes up, the other on every experience gain.
 */
using Brarorix.Top.Common.EventController;

namespace Brarorix.Top.Mission.Player.ExpManager
{
    public class PlayerLevelUpEvent : PlayerEvent { }
    public class PlayerAddExpEvent : PlayerEvent { }
}
