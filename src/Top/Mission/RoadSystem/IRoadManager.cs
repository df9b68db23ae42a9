/*
 * Gives indexed access to road points for each map kind, pedestrian or car, along with a point
 * count for each kind.
 */
using Brarorix.Injectro.Core;
namespace Brarorix.Top.Mission.RoadSystem
{
    public interface IRoadManager : IPostResolved, IBean
    {
        RoadPoint GetRoadPoint(int index, RoadMapType t);
        int GetCountRoadPoints(RoadMapType t);

    }

    public enum RoadMapType
    {
        Pedestrian,
        CAR
    }
}
