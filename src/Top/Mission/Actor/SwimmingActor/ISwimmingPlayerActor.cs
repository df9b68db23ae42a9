using Brarorix.Injectro.Core;

namespace Brarorix.Top.Mission.Actor.SwimmingActor
{
    /// <summary>
    /// The player swimming on the surface or diving.
    /// </summary>
    public interface ISwimmingPlayerActor : IPlayerActor, IPostResolved
    {
    }
}
