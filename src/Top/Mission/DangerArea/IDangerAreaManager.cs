/*
 * Reports one FractionType for the currently active danger area.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.Fraction;

namespace Brarorix.Top.Mission.DangerArea
{
    public interface IDangerAreaManager : IBean
    {
        FractionType GetActiveDangerAreaFraction();
    }
}
