/*
 * Declares district kinds valued from 0 to 50 in steps of ten, and a manager that, for an int
 * sector, returns a pedestrian name string and a CarForSpawn.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.TrafficManager;

namespace Brarorix.Top.Mission.District
{
    public enum DistrictType
    {
        Casual1,
        Casual2 = 10,
        Casual3 = 20,

        Nigga = 30,
        Asian = 40,
        Military = 50,

    }

    public interface IDistrictManager : IBean
    {
        string GetPedestrianForSector(int sector);
        CarForSpawn GetCarForSector(int sector);
    }
}
