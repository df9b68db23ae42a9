/*
 * Shop asset for an item. It adds an item name from the "Item" string set, returned by GetName,
 * plus a maximum count and a stat-type name, both exposed read-only.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Item;
using Brarorix.Top.Common.Stats;
using UnityEngine;

namespace Brarorix.Top.Common.Items
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "NewItemInfo", menuName = "Configs/ItemInfo", order = 0)]
    public class ItemInfo : ShopItemInfo
    {
        [SelectiveString("Item")] [SerializeField]
        private string itemName;
        
        [SerializeField] private int maxCount;
        /// <summary>
        /// Stores a name from the "StatType" string set, not a number.
        /// </summary>
        [SelectiveString("StatType")]
        [SerializeField] private string maxCountStat;

        public override string GetName()
        {
            return itemName;
        }

        public int MaxCount => maxCount;

        public string MaxCountStat => maxCountStat;
    }
}
