using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.UniversalDialing.CollisionEnter;

namespace Brarorix.Top.Mission.PDOManager
{
    /// <summary>
    /// Manages the scene's pseudo-dynamic objects; collisions reach it by object id.
    /// </summary>
    public interface IPDOManager : IBean, ICollisionEnterManager
    {
    }
}
