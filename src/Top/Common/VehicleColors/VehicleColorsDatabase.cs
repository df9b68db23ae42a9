/*
 * Adds an editor Create menu entry for a Database asset of VehicleColorsInfo entries.
 */
using Brarorix.Top.Common.Database;
using UnityEngine;

namespace Brarorix.Top.Common.VehicleColors
{
    [CreateAssetMenu(fileName = "VehicleColorsDatabase", menuName = "Databases/VehicleColorsDatabase", order = 0)]
    public class VehicleColorsDatabase : Database<VehicleColorsInfo>
    {
    }
}
