using Brarorix.Injectro.Core;

namespace Brarorix.Top.Mission.Actor.FreeFallActor
{
    /// <summary>
    /// The player falling or gliding from a height.
    /// </summary>
    public interface IFreeFallPlayerActor : IPlayerActor, IPostResolved
    {
    }
}
