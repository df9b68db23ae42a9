namespace Brarorix.Top.Mission.Actor.DefaultActor
{
    /// <summary>
    /// The player on foot: walks, runs, jumps, aims and fights, and hands over to the other actors.
    /// </summary>
    public interface IDefaultPlayerActor : IPlayerActor
    {
    }
}
