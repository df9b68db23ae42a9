/*
 * Shop controller contract. It selects a category (Melee when omitted) or an item by name, and
 * buys, buys ammo for, equips or unequips the item described by a ShopItemInfoView.
 */
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Item;
using Brarorix.Top.Common.PanelManager.UI;
using Brarorix.Top.Global.Shop;

namespace Brarorix.Top.Global.ShopUIPanel
{
    public interface IShopUIController : IUIController, IBean
    {
        void OnCategorySelect(ShopCategory category = ShopCategory.Melee);
        void OnItemSelect(string itemName);
        void OnBuyItem(ShopItemInfoView itemView);
        void OnBuyAmmoForItem(ShopItemInfoView itemView);
        void OnEquipItem(ShopItemInfoView itemView);
        void OnUnequipItem(ShopItemInfoView itemView);

        /// <summary>
        /// itemIdForPreview is optional and null when omitted.
        /// </summary>
        List<ShopItemInfoView> GetEquipedItems(string itemIdForPreview = null);
        ShopItemInfo GetItemInfo(string name);
    }
}
