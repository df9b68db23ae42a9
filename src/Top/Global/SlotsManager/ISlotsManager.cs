/*
 * Equipment slot contract: items are equipped, unequipped and checked by string id, and it is the
 * event controller for SlotsEquipmentEvent. Its getters fill a list that the caller passes by ref,
 * which lets them reuse the caller's list or replace it.
 */
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.Database;
using Brarorix.Top.Common.Clothes;

namespace Brarorix.Top.Global.SlotsManager
{
    public interface ISlotsManager : IBean, IPostResolved, IEventController<SlotsEquipmentEvent, SlotsEquipmentEventParametrs>
    {
        void EquipItem(string itemID);
        void UnequipItem(string itemID);
        bool IsItemEquipped(string itemID);

        void GetAllEquippedItems(ref List<IInfo> allEquippedItems, string itemIdForPreview = null); 
        void GetAllEquippedClothes(ref List<ClothesInfo> equipedClothes);
    }
}
