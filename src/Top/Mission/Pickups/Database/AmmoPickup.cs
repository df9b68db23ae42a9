/*
 * Pickup asset that adds an ammo name, marked with the Ammo selective-string type, to the shared
 * pickup fields.
 */
using Brarorix.Top.Common.Weapon;
using UnityEngine;

namespace Brarorix.Top.Mission.Pickups.Database
{
    [CreateAssetMenu(fileName = "AmmoPickup", menuName = "Pickups/Ammo/AmmoPickup", order = 0)]
    public class AmmoPickup : PickupInfo
    {
        [SelectiveString(SelectiveStringType.Ammo)]
        [SerializeField] private string ammoName;
        public string AmmoName => ammoName;
    }
}
