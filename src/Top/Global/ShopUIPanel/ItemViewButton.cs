using System;
using Brarorix.Top.Common.SelectingScroll;
using UnityEngine;
using UnityEngine.UI;

namespace Brarorix.Top.Global.ShopUIPanel
{
	/// <summary>
	/// One pooled entry of the shop item list. A click, or the scroll settling on it, reports the
	/// item name.
	/// </summary>
	public class ItemViewButton : MonoBehaviour, IScrollSelectable
	{
		[SerializeField] private Button button;
		[SerializeField] private Image icon;
		[SerializeField] private GameObject selectedPanel;
		[SerializeField] private GameObject purchasedMark;
		[SerializeField] private GameObject equippedMark;

		private string itemName;
		private Action<string> onClick;
		private bool listenerAdded;

		/// <summary>
		/// Can be called again on a reused button; the click listener is added only once.
		/// </summary>
		public void Init(ShopItemInfoView itemView, Action<string> onClick)
		{
			itemName = itemView.Name;
			this.onClick = onClick;

			if (itemView.Icon)
			{
				icon.sprite = itemView.Icon;
			}

			purchasedMark.SetActive(itemView.IsPurchased);
			equippedMark.SetActive(itemView.IsEquiped);

			if (!listenerAdded)
			{
				button.onClick.AddListener(Click);
				listenerAdded = true;
			}
		}

		public void Refresh(bool selected)
		{
			selectedPanel.SetActive(selected);
		}

		public string GetItemInfo()
		{
			return itemName;
		}

		public void SetSelected(bool isSelected, bool callOnClick = false)
		{
			Refresh(isSelected);

			if (isSelected && callOnClick)
			{
				Click();
			}
		}

		public RectTransform GetTransform()
		{
			return transform as RectTransform;
		}

		private void Click()
		{
			onClick?.Invoke(itemName);
		}
	}
}
