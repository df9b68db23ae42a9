using Brarorix.Injectro.Core;

namespace Brarorix.Top.Mission.Ambient
{
    /// <summary>
    /// Plays the location's ambient sounds around the player.
    /// </summary>
    public interface IAmbientManager : IBean, IPostResolved
    {
    }
}
