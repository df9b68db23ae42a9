using Brarorix.Injectro.Core;

namespace Brarorix.Top.Mission.RuntimeID
{
    /// <summary>
    /// The scene's source of unique runtime IDs.
    /// </summary>
    public interface IRuntimeGeneratorID : IGeneratorID, IBean
    {
    }
}
