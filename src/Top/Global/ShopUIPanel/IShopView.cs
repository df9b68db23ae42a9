/*
 * Shop view contract: it highlights the buttons for a ShopCategory and redraws either the whole
 * ShopItemInfoView list or a single item.
 */
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager.UI;
using Brarorix.Top.Global.Shop;


namespace Brarorix.Top.Global.ShopUIPanel
{
    public interface IShopView : IView, IBean
    {
        void UpdateCategoryButtons(ShopCategory category);

        void UpdateItemList(List<ShopItemInfoView> items);
        void UpdateItem(ShopItemInfoView item);
    }
}
