/*
 * Pickup asset that adds a weapon name, marked with the Weapon selective-string type, to the
 * shared pickup fields.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.Pickups.Database
{
    [CreateAssetMenu(fileName = "WeaponPickup", menuName = "Pickups/Weapons/WeaponPickup", order = 0)]
    public class WeaponPickup : PickupInfo
    {
        [SelectiveString(SelectiveStringType.Weapon)]
        [SerializeField] private string weaponName;

        public string WeaponName => weaponName;
    }
}
