/*
 * Database asset holding PickupInfo entries of any subtype, created from the Databases menu.
 */
using Brarorix.Top.Common.Database;
using UnityEngine;

namespace Brarorix.Top.Mission.Pickups.Database
{
    [CreateAssetMenu(fileName = "PickupDatabase", menuName = "Databases/PickupDatabase", order = 0)]
    public class PickupDatabase : Top.Common.Database.Database<PickupInfo>
    {
    }
}
