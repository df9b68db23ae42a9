using Brarorix.Injectro.Core;

namespace Brarorix.Top.Mission.FPSMetric
{
    /// <summary>
    /// Measures the frame rate once, reports it and picks the graphics quality from it.
    /// </summary>
    public interface IFPSMetricManager : IBean, IPostResolved
    {
    }
}
