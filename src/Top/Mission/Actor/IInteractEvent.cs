namespace Brarorix.Top.Mission.Actor
{
    /// <summary>
    /// Marks an event that the current actor processor passes on to the current actor.
    /// </summary>
    public interface IInteractEvent
    {
    }

    /// <summary>
    /// Raised when the current weapon starts reloading.
    /// </summary>
    public struct PlayerStartReloadEvent : IInteractEvent
    {
    }

    /// <summary>
    /// Raised when the current weapon has finished reloading.
    /// </summary>
    public struct PlayerEndReloadEvent : IInteractEvent
    {
    }
}
