/*
 * Database manager contract: fetch one info by name, all infos of a type, or the shop items of one
 * ShopCategory, restricted to ShopItemInfo types.
 */
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Item;
using Brarorix.Top.Global.Shop;

namespace Brarorix.Top.Common.Database
{
    public interface IDatabaseManager : IBean
    {
        T GetInfo<T>(string infoName) where T : IInfo;
        List<T> GetAllInfoByType<T>() where T : IInfo;
        List<T> GetAllInfoByShopCategory<T>(ShopCategory category) where T : ShopItemInfo;
    }
}
