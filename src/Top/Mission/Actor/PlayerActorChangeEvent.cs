using Brarorix.Top.Common.EventController;

namespace Brarorix.Top.Mission.Actor
{
    /// <summary>
    /// Raised by the current actor processor when another actor takes over the player.
    /// </summary>
    public class PlayerActorChangeEvent : BaseEvent
    {
    }

    /// <summary>
    /// Carries the actor that has just become current.
    /// </summary>
    public struct PlayerActorEventParametrs
    {
        public IPlayerActor Actor;
    }
}
