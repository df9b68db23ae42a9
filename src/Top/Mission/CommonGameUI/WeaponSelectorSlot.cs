using System;
using UnityEngine;
using UnityEngine.UI;

namespace Brarorix.Top.Mission.WeaponSelector
{
    /// <summary>
    /// One weapon of the selector panel: its icon, its ammo as "loaded/total" (hidden for weapons
    /// without ammo) and the button that picks it.
    /// </summary>
    public class WeaponSelectorSlot : MonoBehaviour
    {
        [SerializeField] private Image iconImage;
        [SerializeField] private Text ammoText;
        [SerializeField] private Button button;

        /// <summary>
        /// Each call adds one more listener, so a slot is initialised once, when it is created.
        /// </summary>
        public void Init(Action onClick)
        {
            button.onClick.AddListener(() => onClick());
        }

        /// <summary>
        /// A null ammo text hides the ammo line.
        /// </summary>
        public void Setup(Sprite icon, string ammo)
        {
            iconImage.sprite = icon;

            bool showAmmo = ammo != null;
            ammoText.gameObject.SetActive(showAmmo);
            if (showAmmo)
            {
                ammoText.text = ammo;
            }
        }
    }
}
