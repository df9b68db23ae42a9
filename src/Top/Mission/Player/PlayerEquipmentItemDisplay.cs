/*
 * Shows the stored count of one item type as text: PostResolved writes the current count from the
 * storage manager and then subscribes to scene-scoped count change events.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Global.Storage;
using UnityEngine;
using UnityEngine.UI;

namespace Brarorix.Top.Mission.Player
{
    /// <summary>
    /// A universal indicator of the amount of item
    /// </summary>
    [PostResolveDependency(typeof(IStorageManager))]
    public class PlayerEquipmentItemDisplay : MonoBehaviour, IPostResolved
    {
        [SelectiveString("Item")]
        [SerializeField] private string itemType;
        [SerializeField] private Text amountText;

        [Inject] private IStorageManager storageManager;

        public void PostResolved()
        {
            amountText.text = storageManager.GetItemCount(itemType).ToString();
            storageManager.AddListener<StorageChangeCountEvent>(OnValueChange, EventContextType.Scene);
        }

        private void OnValueChange(StorageEventParametrs storageEvent)
        {
            // Events for other item IDs are ignored, and the new count is taken from the event
            // itself rather than read again from storage.
            if (storageEvent.ItemId != itemType) return;
            amountText.text = storageEvent.NewValue.ToString();
        }
    }
}
