using Brarorix.Injectro.Core;

namespace Brarorix.Top.Mission.StreetSignals
{
    /// <summary>
    /// Switches the street signal lines of the location's intersections.
    /// </summary>
    public interface IStreetIntersectionManager : IBean, IPostResolved
    {
    }
}
