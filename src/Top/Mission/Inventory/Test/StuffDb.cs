/*
 * Inventory test database that serves scene-assigned infos to the code under test. A type lookup
 * returns StatTypes when asked for StatTypeInfo and an empty list otherwise. A shop category
 * lookup returns DefaultClothes whatever the category, and a lookup by name throws.
 */
using System.Collections.Generic;
using Brarorix.Top.Common.Clothes;
using Brarorix.Top.Common.Database;
using Brarorix.Top.Common.Item;
using Brarorix.Top.Common.Items;
using Brarorix.Top.Common.Stats;
using Brarorix.Top.Common.Weapon;
using Brarorix.Top.Global.Shop;
using Brarorix.Injectro.Core;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Brarorix.Top.Mission.Inventory.Test
{
    [Singleton]
    public class StuffDb : MonoBehaviour, IDatabaseManager
    {
        public RangeWeaponInfo rangeWeaponInfo;
        public AmmoInfo AmmoInfo1;
        public CurrencyInfo CurrencyInfo;
        public AmmoInfo AmmoInfo2;
        public StatTypeInfo[] StatTypes;
        public List<ClothesInfo> DefaultClothes;

        /// <summary>
        /// Read by the tests to build the list of equipped items.
        /// </summary>
        public List<ClothesInfo> ClothesInfos;

        public T GetInfo<T>(string infoName) where T : IInfo
        {
            throw new System.NotImplementedException();
        }
        
        public List<T> GetAllInfoByType<T>() where T : IInfo
        {
            var listInfos = new List<T>();
            
            if (typeof(T) == typeof(StatTypeInfo))
            {
                foreach (var statTypeInfo in StatTypes)
                {
                    // T is generic, so the value is cast through object.
                    listInfos.Add((T)(object)statTypeInfo);
                }
            }

            return listInfos;
        }

        public List<T> GetAllInfoByShopCategory<T>(ShopCategory category) where T : ShopItemInfo
        {
            var result = new List<T>();

            for (var i = 0; i < DefaultClothes.Count; i++)
            {
                var clothesInfo = DefaultClothes[i];
                
                // Uses `as`, so any entry that is not a T is added as null.
                result.Add(clothesInfo as T);
            }

            return result;
        }
    }
}
