using System;
using Brarorix.Top.Global.Shop;
using UnityEngine;
using UnityEngine.UI;

namespace Brarorix.Top.Global.ShopUIPanel
{
	/// <summary>
	/// Category tab of the shop; a click reports the button's category.
	/// </summary>
	public class ItemTypeButton : MonoBehaviour
	{
		[SerializeField] private GameObject activePanel;
		[SerializeField] private ShopCategory category = ShopCategory.Melee;

		public ShopCategory GetCategory() => category;

		public void Init(Action<ShopCategory> onClick)
		{
			Button button = GetComponentInChildren<Button>(true);
			if (button)
			{
				button.onClick.AddListener(() => onClick(category));
			}
		}

		/// <summary>
		/// Highlights the tab of the selected category.
		/// </summary>
		public void Refresh(bool selected)
		{
			activePanel.SetActive(selected);
		}
	}
}
