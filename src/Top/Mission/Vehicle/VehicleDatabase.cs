/*
 * Asset listing VehicleInfo entries through the shared generic Database base.
 */
using Brarorix.Top.Common.Database;
using UnityEngine;

namespace Brarorix.Top.Mission.Vehicle
{
    [CreateAssetMenu(fileName = "VehicleDatabase", menuName = "Databases/VehicleDatabase")]
    public class VehicleDatabase : Database<VehicleInfo>
    {
    }
}
