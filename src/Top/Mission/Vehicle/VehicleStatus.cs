/*
 * Abstract per-vehicle state: ID, health, death flag and time, config, palette and aerostat
 * controller. Subclasses decide what presenter state SaveData and RestoreData copy out and back.
 */
using Brarorix.Top.Common.VehicleColors;
using Brarorix.Top.Mission.Aerostat;

namespace Brarorix.Top.Mission.Vehicle
{
    public abstract class VehicleStatus
    {
        public VehiclePalette CurrentVehiclePalette = default;
        public AerostatController AerostatController = null;

        public int VehicleID { get; set;}
        public float CurrentHealth { get; set;}
        public bool IsDead { get; set;}
        public float DeadTime { get; set;}
        public VehicleInfo Info { get; set; }
        
        public abstract void SaveData(IVehiclePresenter vehiclePresenter);
        public abstract void RestoreData(IVehiclePresenter vehiclePresenter);
    }
}
