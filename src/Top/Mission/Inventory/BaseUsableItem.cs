/*
 * Base for consumable items that keeps a local count of one storage item type, plays a sound on
 * use and tracks whether auto-use is enabled. Subclasses must call BaseInit before UseItem or
 * DecreaseItemCount, because those rely on the managers it stores. DecreaseItemCount writes only
 * to storage; ItemCount changes when the storage change event for this item arrives. The auto-use
 * flag is reread from preferences at init and each time a pause is deactivated.
 */
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Global.CanvasManager;
using Brarorix.Top.Global.Preference;
using Brarorix.Top.Global.Sound;
using Brarorix.Top.Global.Storage;
using UnityEngine;

namespace Brarorix.Top.Mission.Inventory
{
    public abstract class BaseUsableItem
    {
        protected Injectro.Core.InjectroContext InjectroContext;
        /// <summary>
        /// Set from storage in BaseInit, then replaced only by change events whose item id matches
        /// itemType.
        /// </summary>
        protected int ItemCount;
        protected bool CanAutoUse;
        /// <summary>
        /// The inspector limits this to the 0 to 1 range.
        /// </summary>
        [Range(0, 1)]
        [SerializeField]
        protected float ValueProcentForAuto;
        [SelectiveString("Item")]
        [SerializeField]
        private string itemType;
        [SelectiveString("SoundTypes")]
        [SerializeField]
        protected string useSound;

        private IStorageManager storageManager;
        private IPreferenceManager preferenceManager;
        private ISoundManager soundManager;

        public abstract void ProcessUpdate();

        public virtual void UseItem()
        {
            soundManager.Play(useSound, 1);
        }

        protected void BaseInit(IStorageManager storageManager, IPreferenceManager preferenceManager,
            ICanvasManager canvasManager, ISoundManager soundManager)
        {
            this.storageManager = storageManager;
            this.preferenceManager = preferenceManager;
            this.soundManager = soundManager;
            ItemCount = storageManager.GetItemCount(itemType);
            // Both listeners are registered in the Scene context.
            storageManager.AddListener<StorageChangeCountEvent>(OnChangeItemCount, EventContextType.Scene);
            canvasManager.AddListener<PauseDeactivateEvent>(OnDeactivatePause, EventContextType.Scene);
            RefreshCanAutoUse();
        }

        protected void DecreaseItemCount()
        {
            storageManager.ChangeItemCount(itemType, -1);
        }
        
        private void OnChangeItemCount(StorageEventParametrs storageEvent)
        {
            // Events for other item types are ignored, so each item reacts only to its own count.
            if (storageEvent.ItemId != itemType) return;

            ItemCount = storageEvent.NewValue;
        }

        private void OnDeactivatePause(PauseEventParametrs pauseEvent)
        {
            RefreshCanAutoUse();
        }

        private void RefreshCanAutoUse()
        {
            // Runs at init and after each pause ends, so a setting changed while paused applies
            // once play resumes.
            CanAutoUse = preferenceManager.LoadValue("AutoUseConsumables", true);
        }
    }
}
