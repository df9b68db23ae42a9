using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager.UI;
using Brarorix.Top.Mission.Inventory;
using UnityEngine;

namespace Brarorix.Top.Mission.WeaponSelector
{
    /// <summary>
    /// Pop-up opened by a tap on the HUD weapon button: one slot per equipped weapon, in the
    /// inventory's order, each with its ammo. Picking a slot makes that weapon current and closes
    /// the panel.
    /// </summary>
    public class WeaponSelectorView : BaseView, IWeaponSelectorView
    {
        [SerializeField] private WeaponSelectorSlot slotPrefab;
        [SerializeField] private Transform slotHolder;

        [Inject] private IInventoryManager inventoryManager;

        private readonly List<WeaponSelectorSlot> slots = new List<WeaponSelectorSlot>();
        private List<Sprite> weaponSprites = new List<Sprite>();

        /// <summary>
        /// The panel has no controller of its own: the inventory is its only source.
        /// </summary>
        public override IUIController GetCurrentController()
        {
            return null;
        }

        public override ViewType GetViewType()
        {
            return ViewType.PopUp;
        }

        /// <summary>
        /// The slots are refilled from the inventory on each opening, so they show the weapons and
        /// ammo of that moment.
        /// </summary>
        public override void Open()
        {
            RepaintSlots();
            base.Open();
        }

        /// <summary>
        /// Makes the weapon at this index of the equipped list current, then closes the panel. The
        /// inventory ignores the call while switching is locked (a quest or vehicle weapon).
        /// </summary>
        public void SelectWeapon(int weaponIndex)
        {
            inventoryManager.ReplaceWeapon(weaponIndex);
            Close();
        }

        /// <summary>
        /// Existing slots are reused in order, missing ones are created under the holder, and
        /// surplus ones are hidden. Slot i always picks weapon i.
        /// </summary>
        private void RepaintSlots()
        {
            weaponSprites.Clear();
            inventoryManager.GetAllEquippedWeaponsSprites(ref weaponSprites, out _);

            for (int i = 0; i < weaponSprites.Count; i++)
            {
                if (i >= slots.Count)
                {
                    slots.Add(CreateSlot(i));
                }

                slots[i].gameObject.SetActive(true);
                slots[i].Setup(weaponSprites[i], GetAmmoText(i));
            }

            for (int i = weaponSprites.Count; i < slots.Count; i++)
            {
                slots[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// "loaded/total", as the HUD shows it, or null for a weapon without ammo.
        /// </summary>
        private string GetAmmoText(int weaponIndex)
        {
            if (!inventoryManager.GetWeaponAmmo(weaponIndex, out PlayerWeaponAmmo ammo))
            {
                return null;
            }

            return $"{ammo.CartridgeAmmo}/{ammo.TotalAmmo}";
        }

        private WeaponSelectorSlot CreateSlot(int weaponIndex)
        {
            WeaponSelectorSlot slot = Instantiate(slotPrefab, slotHolder);
            slot.transform.localPosition = Vector3.zero;
            slot.transform.localScale = Vector3.one;
            slot.Init(() => SelectWeapon(weaponIndex));
            return slot;
        }
    }
}
