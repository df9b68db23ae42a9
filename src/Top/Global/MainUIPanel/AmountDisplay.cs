/*
 * Keeps a UI text in step with how much of one currency item the storage holds. After injection it
 * subscribes to storage count-change events in the scene or global context, as the inspector flag
 * chooses. It shows the current count once, and after that it updates only on events for its own
 * item ID.
 */
using UnityEngine;
using UnityEngine.UI;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common;
using Brarorix.Top.Global.LoadScene;
using Brarorix.Top.Global.Storage;

namespace Brarorix.Top.Global.MainUIPanel
{
	[PostResolveDependency(typeof(IStorageManager))]
	public class AmountDisplay : MonoBehaviour, IPostResolved
	{
		[SerializeField] Text amountText;
		[SerializeField, SelectiveString("Currency")] string type;
		[SerializeField] bool isGlobalContext = false;

		[Inject] IStorageManager storageManager;

		public void PostResolved()
		{
			storageManager.AddListener<StorageChangeCountEvent>(OnAmountChange,
				isGlobalContext ? Common.EventController.EventContextType.Global : Common.EventController.EventContextType.Scene);
			// The text is set directly here, since a change event comes only when the count later
			// changes.
			amountText.text = storageManager.GetItemCount(type).ToString();
		}
		
		void OnAmountChange(StorageEventParametrs storageEvent)
		{
			// Every storage item raises the same event type, so events for other item IDs are
			// ignored.
			if (storageEvent.ItemId == type)
			{
				amountText.text = storageEvent.NewValue.ToString();
			}
		}
	}
}
