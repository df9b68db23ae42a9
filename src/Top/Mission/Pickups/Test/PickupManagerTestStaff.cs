/*
 * Scene component holding the pickup and ammo infos that the test's database mock returns for any
 * lookup.
 */
using Brarorix.Top.Common.Weapon;
using Brarorix.Top.Mission.Pickups.Database;
using UnityEngine;

namespace Brarorix.Top.Mission.Pickups.Test
{
    public class PickupManagerTestStaff : MonoBehaviour
    {
        public PickupInfo TestPickInfo;
        public AmmoInfo TestAmmoInfo;
    }
}
