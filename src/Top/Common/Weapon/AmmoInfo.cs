/*
 * Shop item config for ammunition whose name comes from the "Ammo" string set and which carries a
 * read-only clip size.
 */
using System;
using Brarorix.Top.Common.Database;
using Brarorix.Top.Common.Item;
using UnityEngine;

namespace Brarorix.Top.Common.Weapon
{
    [Serializable]
    [CreateAssetMenu(fileName = "NewAmmoInfo", menuName = "Configs/AmmoInfo", order = 0)]
    public class AmmoInfo : ShopItemInfo
    {
        [SelectiveString("Ammo")]
        [SerializeField] private string ammoName;
        [SerializeField] private int clipSize;

        /// <summary>
        /// The shop item's name is the selected ammoName string.
        /// </summary>
        public override string GetName()
        {
            return ammoName;
        }

        public int ClipSize
        {
            get => clipSize;
        }
    }
}
