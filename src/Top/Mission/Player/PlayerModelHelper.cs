/*
 * Maps each clothes slot to a placeholder transform and a skinned mesh renderer, using an
 * inspector-edited list of entries. The lookups are built lazily: the first call to any getter
 * runs InitClothesObjects, which fills both dictionaries and the flat placeholder array together.
 * Any slot with no matching entry, or whose entry has a null field, is left out, so the getters
 * return null for it. ToggleHatAccessory and the shop mannequin tooling both build on these
 * lookups.
 */
using System.Collections.Generic;
using System.Linq;
using Brarorix.Top.Common.Clothes;
using Brarorix.Top.Global.ShopUIPanel;
using Brarorix.Top.Mission.Common;
using UnityEngine;

namespace Brarorix.Top.Mission.Player
{
    public class PlayerModelHelper : ModelHelper
    {
        /// <summary>
        /// Cached placeholder values; null until InitClothesObjects runs, which is also what the
        /// three getters test before building.
        /// </summary>
        private Transform[] placeholders;
        private IDictionary<ClothesSlot, Transform> placeholdersDictionary;
        private IDictionary<ClothesSlot, SkinnedMeshRenderer> renderersDictionary;

        [ContextMenu("Create shop mannequin")]
        public void CreateMannequin()
        {
            // Adds the mannequin to the same GameObject and has it copy its data from this helper.
            var mannequin = gameObject.AddComponent<ShopMannequin>();
            mannequin.CloneFromPlayerModelHelper(this);
        }

        [SerializeField]
        private List<ClotheObjectsInfo> clotheObjectsInfo = new List<ClotheObjectsInfo>();
        [System.Serializable]
        public class ClotheObjectsInfo {
            public ClothesSlot slot;
            public Transform placeHolder;
            public SkinnedMeshRenderer renderer;
        }

        [System.Serializable]
        public class ClotheObjectsInfoData
        {
            public List<ClotheObjectsInfo> clotheObjectsInfoList;
        }

        public void CopyClothesInfo()
        {
        }
        
        public void PasteClothesInfo(ClotheObjectsInfoData data)
        {
        }
        
        /// <summary>
        /// Does nothing when no Hat placeholder is configured.
        /// </summary>
        public void ToggleHatAccessory(bool status)
        {
            var hatPlaceholder = GetPlaceholder(ClothesSlot.Hat);
            if (hatPlaceholder != null)
            {
                hatPlaceholder.gameObject.SetActive(status);
            }
        }
        
        public Transform[] GetAllPlaceHolders()
        {
            if (placeholders == null)
            {
                InitClothesObjects();
            }
            return placeholders;
        }

        public Transform GetPlaceholder(ClothesSlot slot)
        {
            if (placeholdersDictionary == null)
            {
                InitClothesObjects();
            }
            // TryGetValue leaves the out value at null for a missing slot, so callers get null
            // instead of an exception.
            placeholdersDictionary.TryGetValue(slot, out var placeholder);
            return placeholder;
        }

        public SkinnedMeshRenderer GetRenderer(ClothesSlot slot)
        {
            if (renderersDictionary == null)
            {
                InitClothesObjects();
            }
            renderersDictionary.TryGetValue(slot, out var renderer);
            return renderer;
        }

        /// <summary>
        /// Visits every ClothesSlot enum value and takes only the first list entry with that slot.
        /// For example, if two entries name Hat and the first has a null placeholder, Hat gets no
        /// placeholder at all, because the loop breaks before it reaches the second entry. List
        /// entries with slots outside the enum's values are ignored.
        /// </summary>
        private void InitClothesObjects()
        {
            placeholdersDictionary = new Dictionary<ClothesSlot, Transform>();
            renderersDictionary = new Dictionary<ClothesSlot, SkinnedMeshRenderer>();
            foreach (ClothesSlot itemSlot in System.Enum.GetValues(typeof(ClothesSlot)))
            {
                ClotheObjectsInfo slotInfo = null;
                for (int i = 0; i < clotheObjectsInfo.Count; i++)
                {
                    var info = clotheObjectsInfo[i];
                    if (info.slot == itemSlot)
                    {
                        slotInfo = info;
                        break;
                    }
                }
                if (slotInfo != null)
                {
                    if (!placeholdersDictionary.ContainsKey(itemSlot) && slotInfo.placeHolder != null)
                    {
                        placeholdersDictionary.Add(itemSlot, slotInfo.placeHolder);
                    }
                    if (!renderersDictionary.ContainsKey(itemSlot) && slotInfo.renderer != null)
                    {
                        renderersDictionary.Add(itemSlot, slotInfo.renderer);
                    }
                }
            }
            // Built from the dictionary's values, so it holds only the slots that have a non-null
            // placeholder.
            placeholders = placeholdersDictionary.Values.ToArray();
        }
    }
}
