/*
 * Shows the current weapon's icon and, for weapons other than melee, a loaded/total ammo label.
 * PostResolved draws the current weapon once and then subscribes to weapon-change and ammo-change
 * events from the inventory manager. A weapon change redraws everything and reads the ammo counts
 * back from the manager. An ammo change only rewrites the label.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.Weapon;
using Brarorix.Top.Mission.Inventory;
using UnityEngine;
using UnityEngine.UI;

namespace Brarorix.Top.Mission.Player
{
    [PostResolveDependency(typeof(IInventoryManager))]
    public class PlayerWeaponDisplay : MonoBehaviour, IPostResolved, IBean
    {
        [Inject]
        private IInventoryManager inventoryManager = null;

        [SerializeField]
        private Image weaponImage;

        [SerializeField]
        private Text ammoText;

        public void PostResolved()
        {
            // Drawn before subscribing, so the display is correct even if no event ever arrives.
            Refresh(inventoryManager.GetCurrentWeapon());
            inventoryManager.AddListener<ChangeCurrentWeaponEvent>(OnChangeWeapon, EventContextType.Scene);
            inventoryManager.AddListener<ChangeAmmoCountEvent>(OnChangeAmmoCount, EventContextType.Scene);
        }

        private void OnChangeAmmoCount(InventoryEventParametrs inventoryEvent)
        {
            var ammoEvent = inventoryEvent.AmmoParametrs;
            // Rewrites the label even when a melee weapon has hidden it, and the text is shown as
            // it stands when the label is shown again.
            SetAmmoCountText(ammoEvent.CurrentAmmoCount, ammoEvent.TotalAmmoCount);
        }
        
        private void OnChangeWeapon(InventoryEventParametrs inventoryEvent)
        {
            Refresh(inventoryEvent.WeaponParametrs.NewCurrentWeapon);
        }

        private void Refresh(IWeapon weapon)
        {
            weaponImage.sprite = weapon.Icon;
            // Melee weapons hide the ammo label, and every other weapon type shows it.
            var isAmmoTextVisible = weapon.WeaponType != WeaponType.Melee;
            ToggleAmmoText(isAmmoTextVisible);

            if(isAmmoTextVisible)
                SetAmmoCountText(inventoryManager.GetLoadedAmmo(), inventoryManager.GetTotalAmmo());
        }

        private void ToggleAmmoText(bool visible)
        {
            ammoText.gameObject.SetActive(visible);
        }

        private void SetAmmoCountText(int current, int total)
        {
            // Writes, for example, 12 loaded out of 60 total as "12/60".
            ammoText.text = $"{current}/{total}";
        }
    }
}
