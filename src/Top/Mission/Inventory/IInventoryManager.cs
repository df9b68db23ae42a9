/*
 * Inventory contract plus the event payloads it uses. The manager works through IEventController
 * with InventoryEvent keys and an InventoryEventParametrs payload. That payload nests a weapon
 * part and an ammo part in one struct. The methods cover shooting checks, ammo decrements, weapon
 * changes by index or by direction, quest and vehicle weapons, and an infinite-ammo toggle.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.Weapon;
using System.Collections.Generic;
using UnityEngine;

namespace Brarorix.Top.Mission.Inventory
{
    /// <summary>
    /// Ammo counts for one weapon: the total and the amount loaded in the cartridge.
    /// </summary>
    public struct PlayerWeaponAmmo
    {
        public int TotalAmmo;
        public int CartridgeAmmo;
    }

    public struct InventoryEventParametrs
    {
        /// <summary>
        /// Both nested parts are always present in the struct, whichever event it travels with.
        /// </summary>
        public WeaponEventParametrs WeaponParametrs;
        public AmmoEventParametrs AmmoParametrs;

        public struct WeaponEventParametrs
        {
            public IWeapon NewCurrentWeapon;
        }

        public struct AmmoEventParametrs
        {
            public int CurrentAmmoCount;
            public int TotalAmmoCount;
        }
    }

    public interface IInventoryManager : IBean, IEventController<InventoryEvent, InventoryEventParametrs>
    {
        bool IsAvailableToShoot();
        IWeapon GetCurrentWeapon();
        WeaponInfo GetCurrentWeaponInfo();
        void DecreaseAmmo();
        bool CanChangeWeapon();
        void ReplaceWeapon(int weaponIndex);
        void SwitchWeapon(bool toRight);
        int GetTotalAmmo();
        int GetLoadedAmmo();
        /// <summary>
        /// Fills the caller's list by ref and returns the current weapon's index through an out
        /// int.
        /// </summary>
        void GetAllEquippedWeaponsSprites(ref List<Sprite> listToFill, out int currentIndex);
        /// <summary>
        /// Returns bool, and always assigns weaponAmmo on a normal return because it is an out
        /// parameter.
        /// </summary>
        bool GetWeaponAmmo(int index, out PlayerWeaponAmmo weaponAmmo);
        void UnequipQuestWeapon();
        void EquipQuestWeapon(string nameWeapon);
        /// <summary>
        /// muzzles is an array of Transforms, and slotNumber defaults to 0.
        /// </summary>
        void EquipVehicleWeapon(string nameWeapon, Transform[] muzzles, int slotNumber = 0);
        void UnequipVehicleWeapon();
        void ToggleInfinityAmmo(bool status);
    }
}
