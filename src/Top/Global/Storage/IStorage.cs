/*
 * Inventory and currency contract. Money, gems, level and skill points are settable ints, and
 * items are owned and counted by string id. Changes pair with StorageEvent, whose parameters hold
 * ItemId, OldValue and NewValue.
 */
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Database;
using Brarorix.Top.Common.EventController;

namespace Brarorix.Top.Global.Storage
{
    public struct StorageEventParametrs
    {
            public string ItemId;
            public int    OldValue;
            public int    NewValue;
    }
    
    public interface IStorageManager : IBean, IEventController<StorageEvent, StorageEventParametrs>
    {
        int Money {
            get; 
            set;
        }
        
        int Gems {
            get; 
            set;
        }
        
        int Lvl {
            get; 
            set;
        }
        
        int SkillPoints {
            get; 
            set;
        }
        
        bool IsItemBought(string itemID);
        int  GetItemCount(string itemID);
        /// <summary>
        /// SetItemCount takes a new count, while ChangeItemCount takes an amount.
        /// </summary>
        void SetItemCount(string itemID, int newCount);
        void ChangeItemCount(string itemID, int amount);
        /// <summary>
        /// Fills a list that the caller passes by ref.
        /// </summary>
        void GetAllItems(ref List<IInfo> allItems);
    }
}
