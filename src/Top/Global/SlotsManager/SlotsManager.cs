/*
 * Tracks which clothes, weapons and stat skills are equipped, saving each category's set of item
 * names through the preference manager. It also keeps per-slot maps, so equipping an item first
 * evicts whatever already occupies its slots. PostResolved must run before anything else: it
 * creates the event controller, loads the saved sets and then rebuilds the slot maps from them.
 * Equip and unequip look the item up in the database, try each category in turn, save the changed
 * set and raise a SlotsEquipmentEvent with default parameters. Queries read the name sets, and one
 * query can show the equipment with a previewed item swapped in.
 */
using System;
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Clothes;
using Brarorix.Top.Common.Database;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.Stats;
using Brarorix.Top.Common.Weapon;
using Brarorix.Top.Global.LoadScene;
using Brarorix.Top.Global.Preference;
using UnityEngine;

namespace Brarorix.Top.Global.SlotsManager
{
    [Singleton]
    public class SlotsManager : MonoBehaviour, ISlotsManager
    {
        [Inject] private IDatabaseManager databaseManager;
        [Inject] private IPreferenceManager preferenceManager;
        [Inject] private ILoadSceneManager loadSceneManager;

        /// <summary>
        /// Created in PostResolved, so AddListener, RemoveListener and any equip call need
        /// PostResolved to have run first.
        /// </summary>
        private EventController<SlotsEquipmentEvent, SlotsEquipmentEventParametrs> eventController;
        /// <summary>
        /// The persisted name sets are what is saved; the slot dictionaries below are derived from
        /// them at startup and are not saved.
        /// </summary>
        private HashSet<string> equippedClothes = new();
        private HashSet<string> equippedWeapons = new();
        private HashSet<string> equippedSkills = new();

        /// <summary>
        /// Maps each slot to the name of the item on it, with an empty string meaning free. A
        /// clothing item that spans several slots has its name stored under each of them. After
        /// InitEquipmentDictionaries every enum value is a key, so indexer reads never miss.
        /// </summary>
        private Dictionary<ClothesSlot, string> clothesEquipment = new();
        private Dictionary<WeaponSlot, string> weaponEquipment = new();

        public void PostResolved()
        {
            // Order matters: the sets are loaded with empty fallbacks before
            // InitEquipmentDictionaries rebuilds the slot maps from them.
            eventController = new EventController<SlotsEquipmentEvent, SlotsEquipmentEventParametrs>(loadSceneManager, true);
            equippedClothes = preferenceManager.LoadValue("EquippedClothes", new HashSet<string>());
            equippedWeapons = preferenceManager.LoadValue("EquippedWeapons", new HashSet<string>());
            equippedSkills = preferenceManager.LoadValue("EquippedSkills", new HashSet<string>());

            InitEquipmentDictionaries();
        }

        public void AddListener<TA>(Action<SlotsEquipmentEventParametrs> action,
            EventContextType eventContextType = EventContextType.Scene) where TA : SlotsEquipmentEvent
        {
            eventController.AddListener<TA>(action, eventContextType);
        }

        public void RemoveListener<TR>(Action<SlotsEquipmentEventParametrs> action,
            EventContextType eventContextType = EventContextType.Scene) where TR : SlotsEquipmentEvent
        {
            eventController.RemoveListener<TR>(action, eventContextType);
        }

        public void EquipItem(string itemId)
        {
            var info = databaseManager.GetInfo<IInfo>(itemId);
            // Evaluation stops at the first category that succeeds. Each Try method returns false
            // when the item is already equipped, so equipping an equipped item also ends in the
            // exception below.
            if (TryEquipAsClothes(info) || TryEquipAsWeapon(info) || TryEquipAsSkill(info))
            {
                eventController.RaiseEvent<SlotsEquipmentEvent>(default(SlotsEquipmentEventParametrs));
            }
            else
            {
                throw new Exception("Tried to equip unequippable");
            }
        }


        public void UnequipItem(string itemId)
        {
            var info = databaseManager.GetInfo<IInfo>(itemId);

            // There is no skill branch, so skills are never unequipped here. An unknown category
            // or an item that is not equipped is ignored without raising an event.
            if (TryUnequipAsClothes(info) || TryUnequipAsWeapon(info))
            {
                eventController.RaiseEvent<SlotsEquipmentEvent>(default(SlotsEquipmentEventParametrs));
            }
        }

        public bool IsItemEquipped(string itemID)
        {
            return equippedClothes.Contains(itemID) || equippedWeapons.Contains(itemID)
                                                    || equippedSkills.Contains(itemID);
        }

        /// <summary>
        /// Appends to the caller's list without clearing it, in database order. With a preview id,
        /// items holding any slot the preview needs are left out and the preview is added last. For
        /// example, a two-slot coat previewed while a shirt holds one of those slots gives every
        /// equipped item except the shirt, plus the coat. If the preview is already equipped, it is
        /// its own slot occupant and is filtered out, so it appears once.
        /// </summary>
        public void GetAllEquippedItems(ref List<IInfo> allEquippedItems, string itemIdForPreview = null)
        {
            HashSet<string> conflictItems = new();
            IInfo previewInfo = null;
            FillFilterSet(itemIdForPreview, ref previewInfo, ref conflictItems);
            var allItems = databaseManager.GetAllInfoByType<IInfo>();
            for (int i = 0; i < allItems.Count; i++)
            {
                var item = allItems[i];
                if (IsItemEquipped(item.GetName()) && !conflictItems.Contains(item.GetName()))
                {
                    allEquippedItems.Add(item);
                }
            }

            if (previewInfo != null)
            {
                allEquippedItems.Add(previewInfo);
            }
        }


        /// <summary>
        /// Appends without clearing and walks only ClothesInfo entries, even though IsItemEquipped
        /// checks all three sets.
        /// </summary>
        public void GetAllEquippedClothes(ref List<ClothesInfo> equipedClothes)
        {
            var allClothes = databaseManager.GetAllInfoByType<ClothesInfo>();
            for (int i = 0; i < allClothes.Count; i++)
            {
                var clothes = allClothes[i];
                if (IsItemEquipped(clothes.GetName()))
                {
                    equipedClothes.Add(clothes);
                }
            }
        }

        /// <summary>
        /// previewInfo stays null when no id is given. Skills and other types add no conflicts
        /// because they hold no slot.
        /// </summary>
        private void FillFilterSet(string itemIdForPreview, ref IInfo previewInfo, ref HashSet<string> conflictItems)
        {
            if (string.IsNullOrEmpty(itemIdForPreview))
            {
                return;
            }

            previewInfo = databaseManager.GetInfo<IInfo>(itemIdForPreview);

            if (previewInfo is ClothesInfo clothes)
            {
                var slots = clothes.OccupiedSlots;
                for (int i = 0; i < slots.Length; i++)
                {
                    var itemOnSlot = clothesEquipment[slots[i]];
                    if (!string.IsNullOrEmpty(itemOnSlot))
                    {
                        conflictItems.Add(itemOnSlot);
                    }
                }
            }
            else if (previewInfo is WeaponInfo weapon)
            {
                var itemOnSlot = weaponEquipment[weapon.WeaponSlot];

                if (!string.IsNullOrEmpty(itemOnSlot))
                {
                    conflictItems.Add(itemOnSlot);
                }
            }
        }

        private bool TryEquipAsClothes(IInfo info)
        {
            var clothes = info as ClothesInfo;
            if (clothes == null || equippedClothes.Contains(clothes.GetName()))
            {
                return false;
            }

            // For each slot the new clothes need, the current occupant is dropped from the set and
            // all of its slots are freed, not just the overlapping one. For example, if X holds
            // slots 1 and 2 and Y needs slot 2, X is removed, slots 1 and 2 are emptied and slot 2
            // gets Y, while slot 1 stays empty.
            for (int i = 0; i < clothes.OccupiedSlots.Length; i++)
            {
                var occupiedSlot = clothes.OccupiedSlots[i];
                var itemOnSlot = clothesEquipment[occupiedSlot];

                if (!string.IsNullOrEmpty(itemOnSlot))
                {
                    equippedClothes.Remove(itemOnSlot);
                    // The occupant is re-read by name to learn every slot it covers.
                    var conflictItem = databaseManager.GetInfo<ClothesInfo>(itemOnSlot);
                    FreeClothesSlots(conflictItem.OccupiedSlots);
                }

                clothesEquipment[occupiedSlot] = clothes.GetName();
            }

            equippedClothes.Add(clothes.GetName());
            preferenceManager.SaveValue("EquippedClothes", equippedClothes);
            return true;
        }

        private void FreeClothesSlots(ClothesSlot[] slots)
        {
            for (int i = 0; i < slots.Length; i++)
            {
                clothesEquipment[slots[i]] = string.Empty;
            }
        }

        private bool TryEquipAsWeapon(IInfo info)
        {
            var weapon = info as WeaponInfo;
            if (weapon == null || equippedWeapons.Contains(weapon.GetName()))
            {
                return false;
            }

            // A weapon fills exactly one slot, so at most one weapon is displaced. Its name leaves
            // the set and the slot is overwritten on the next assignment.
            var itemOnSlot = weaponEquipment[weapon.WeaponSlot];

            if (!string.IsNullOrEmpty(itemOnSlot))
            {
                equippedWeapons.Remove(itemOnSlot);
            }

            weaponEquipment[weapon.WeaponSlot] = weapon.GetName();

            equippedWeapons.Add(weapon.GetName());
            preferenceManager.SaveValue("EquippedWeapons", equippedWeapons);
            return true;
        }

        /// <summary>
        /// Skills take no slot, so any number can be equipped and none displaces another.
        /// </summary>
        private bool TryEquipAsSkill(IInfo info)
        {
            var skill = info as StatSkillInfo;
            if (skill == null || equippedSkills.Contains(skill.GetName()))
            {
                return false;
            }

            equippedSkills.Add(skill.GetName());
            preferenceManager.SaveValue("EquippedSkills", equippedSkills);

            return true;
        }
        
        private bool TryUnequipAsClothes(IInfo info)
        {
            var clothes = info as ClothesInfo;
            if (clothes == null || !equippedClothes.Contains(clothes.GetName()))
            {
                return false;
            }

            // All slots listed for this item are cleared, relying on the slot map still naming it
            // there.
            FreeClothesSlots(clothes.OccupiedSlots);

            equippedClothes.Remove(clothes.GetName());
            preferenceManager.SaveValue("EquippedClothes", equippedClothes);

            return true;
        }

        private bool TryUnequipAsWeapon(IInfo info)
        {
            var weapon = info as WeaponInfo;
            if (weapon == null || !equippedWeapons.Contains(weapon.GetName()))
            {
                return false;
            }

            weaponEquipment[weapon.WeaponSlot] = string.Empty;

            equippedWeapons.Remove(weapon.GetName());
            preferenceManager.SaveValue("EquippedWeapons", equippedWeapons);
            return true;
        }

        /// <summary>
        /// Adds every enum value as a free slot, then fills in the saved items. Add would throw on
        /// a second call because the keys already exist, so this runs once, from PostResolved.
        /// </summary>
        private void InitEquipmentDictionaries()
        {
            foreach (WeaponSlot weaponSlot in Enum.GetValues(typeof(WeaponSlot)))
            {
                weaponEquipment.Add(weaponSlot, string.Empty);
            }


            foreach (ClothesSlot clothesSlot in Enum.GetValues(typeof(ClothesSlot)))
            {
                clothesEquipment.Add(clothesSlot, string.Empty);
            }


            // Saved names are resolved through the database to recover each item's slots, since
            // only the names were persisted.
            foreach (var equippedWeaponId in equippedWeapons)
            {
                var weaponInfo = databaseManager.GetInfo<WeaponInfo>(equippedWeaponId);
                weaponEquipment[weaponInfo.WeaponSlot] = weaponInfo.GetName();
            }

            foreach (var equippedClothesId in equippedClothes)
            {
                var clothesInfo = databaseManager.GetInfo<ClothesInfo>(equippedClothesId);
                var clothesSlots = clothesInfo.OccupiedSlots;
                for (int i = 0; i < clothesSlots.Length; i++)
                {
                    clothesEquipment[clothesSlots[i]] = clothesInfo.GetName();
                }
            }
        }
    }
}
