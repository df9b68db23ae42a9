using System.Collections.Generic;
#if UNITY_EDITOR
using UnityEditor;
#endif
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Database;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Global.LoadScene;
using Brarorix.Top.Global.Preference;
using Brarorix.Top.Global.SlotsManager;
using UnityEngine;

namespace Brarorix.Top.Global.Storage
{
    [Singleton]
    [PostResolveDependency(typeof(ILoadSceneManager), typeof(IPreferenceManager), typeof(ISlotsManager))]
    public class StorageManager : MonoBehaviour, IStorageManager, IPostResolved
    {
        [System.Serializable]
        private struct DefaultEquip
        {
            [SelectiveString("Currency", "Ammo", "Item", "Weapon", "Clothes")]
            public string Name;
            public int Count;
            public bool NeedEquip;
        }
        
        [SerializeField] private DefaultEquip[] defaultEquips;
        
        [Inject] private IDatabaseManager databaseManager;
        [Inject] private IPreferenceManager preferenceManager;
        [Inject] private ILoadSceneManager loadSceneManager;
        [Inject] private ISlotsManager slotsManager;
        
        private EventController<StorageEvent, StorageEventParametrs> eventController;
        private IDictionary<string, int> boughtItems = new Dictionary<string, int>();

        public void PostResolved()
        {
            eventController = new EventController<StorageEvent, StorageEventParametrs>(loadSceneManager, true);
            
            boughtItems = preferenceManager.LoadValue<Dictionary<string, int>>("BoughtItems", null);

            if (boughtItems != null)
            {
                return;
            }
            
            boughtItems = new Dictionary<string, int>();

            for (int i = 0; i < defaultEquips.Length; i++)
            {
                DefaultEquip defaultEquip = defaultEquips[i];
                SetItemCount(defaultEquip.Name, defaultEquip.Count);
                
                
                if (defaultEquip.NeedEquip)
                {
                    slotsManager.EquipItem(defaultEquip.Name);
                }
            }
        }
        
        #region IEventController

        public void AddListener<TA>(System.Action<StorageEventParametrs> action, EventContextType eventContextType = EventContextType.Scene) where TA : StorageEvent
        {
            eventController.AddListener<TA>(action, eventContextType);
        }
        
        public void RemoveListener<TR>(System.Action<StorageEventParametrs> action, EventContextType eventContextType = EventContextType.Scene) where TR : StorageEvent
        {
            eventController.RemoveListener<TR>(action, eventContextType);
        }
        #endregion
        
        #region IStorageManager

        public bool IsItemBought(string itemID)
        {
            return GetItemCount(itemID) > 0;
        }

        public int GetItemCount(string itemID)
        {
            boughtItems.TryGetValue(itemID, out var currentCount);
            return currentCount;
        }

        public void SetItemCount(string itemID, int newCount)
        {
            if (boughtItems.TryGetValue(itemID, out var currentCount))
            {
                boughtItems[itemID] = newCount;
            }
            else
            {
                boughtItems.Add(itemID, newCount);
            }

            if (currentCount != newCount)
            {
                preferenceManager.SaveValue("BoughtItems", boughtItems);
                StorageEventParametrs storageEventParametrs = new StorageEventParametrs()
                {
                    ItemId = itemID,
                    OldValue = currentCount,
                    NewValue = newCount
                };
            
                eventController.RaiseEvent<StorageChangeCountEvent>(storageEventParametrs);
            }
        }

        public void ChangeItemCount(string itemID, int amount)
        {
            if (amount == 0)
            {
                return;
            }

            int newValue;
            if (boughtItems.TryGetValue(itemID, out var currentCount))
            {
                newValue = Mathf.Max(currentCount + amount, 0);
                boughtItems[itemID] = newValue;
            }
            else
            {
                newValue = Mathf.Max(currentCount + amount, 0);
                boughtItems.Add(itemID, newValue);
            }

            if (currentCount != newValue)
            {
                preferenceManager.SaveValue("BoughtItems", boughtItems);
                StorageEventParametrs storageEventParametrs = new StorageEventParametrs()
                {
                    ItemId = itemID,
                    OldValue = currentCount,
                    NewValue = newValue
                };
            
                eventController.RaiseEvent<StorageChangeCountEvent>(storageEventParametrs);
            }
        }

        public void GetAllItems(ref List<IInfo> allItems)
        {
            var infos = databaseManager.GetAllInfoByType<IInfo>();
            foreach (var info in infos)
            {
                if (IsItemBought(info.GetName()))
                {
                    allItems.Add(info);
                }
            }
        }

        // Money
        public int Money
        {
            get
            {
                return GetItemCount("Currency/Money");
            }
            set
            {
                SetItemCount("Currency/Money", value);
            }
        }

        // Gems
        public int Gems
        {
            get
            {
                return GetItemCount("Currency/Gems");
            }
            set
            {
                SetItemCount("Currency/Gems", value);
            }
        }
        
        // Lvl
        public int Lvl
        {
            get
            {
                return GetItemCount("Currency/Level");
            }
            set
            {
                SetItemCount("Currency/Level", value);
            }
        }
        
        // SkillPoints
        public int SkillPoints
        {
            get
            {
                return GetItemCount("Currency/SkillPoints");
            }
            set
            {
                SetItemCount("Currency/SkillPoints", value);
            }
        }
        #endregion
    }
}
