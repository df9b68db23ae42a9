/*
 * Shows the shop panel and passes each user action to IShopUIController, which calls back
 * UpdateCategoryButtons, UpdateItemList and UpdateItem. The item list reuses pooled
 * ItemViewButtons. The info panel shows the selected item. A ShopMannequin in the model preview is
 * redressed with equipped items and plays the item's preview animation. Open starts the preview
 * and selects Melee; Close stops it, and focus changes show or hide the mannequin.
 */
using System.Collections.Generic;
using System.Linq;
using Brarorix.Top.Common.Database;
using Brarorix.Top.Common.ModelPreview;
using Brarorix.Top.Common.PanelManager.UI;
using Brarorix.Top.Common.SelectingScroll;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Pool;
using UnityEngine;
using Brarorix.Top.Common.Weapon;
using Brarorix.Top.Global.Ads;
using Brarorix.Top.Global.Shop;

namespace Brarorix.Top.Global.ShopUIPanel
{
	public class ShopView : BaseView, IShopView
	{
		#region Dependencies

		[Inject]
		private IShopUIController controller;

		[Inject]
		private IPoolManager poolManager;

		[Inject]
		private IModelPreviewManager modelPreviewManager;

		[Inject]
		private IDatabaseManager databaseManager;

		#endregion

		[SerializeField] private Sprite moneySprite;
		[SerializeField] private Sprite gemSprite;
		[SerializeField] private ShopItemInfoPanel itemInfoPanel;
		[SerializeField] private SelectingScroll bottomScroll;
		[SerializeField] private Transform itemContentPanel;
		[SerializeField] private ItemViewButton itemViewButtonPrefab;
		[SerializeField] private GameObject playerMannequin;
		[SerializeField] private RectTransform playerviewRect;

		/// <summary>
		/// Taken from the preview target model on each Open and passed the pool and database
		/// managers there.
		/// </summary>
		private ShopMannequin manneqiun;
		/// <summary>
		/// Buttons currently shown, reused by index between list updates; any extras go back to the
		/// pool.
		/// </summary>
		private List<ItemViewButton> itemButtons = new List<ItemViewButton>();
		private List<ItemTypeButton> itemTypeButtons;

		public override IUIController GetCurrentController()
		{
			return controller;
		}

		public override ViewType GetViewType()
		{
			return ViewType.Content;
		}

		public override void PostResolved()
		{
			base.PostResolved();
			// Includes inactive children, then activates each button and connects it to
			// OnItemTypeButtonClick.
			itemTypeButtons = GetComponentsInChildren<ItemTypeButton>(true).ToList();
			for (int i = 0; i < itemTypeButtons.Count; i++)
			{
				itemTypeButtons[i].gameObject.SetActive(true);
				itemTypeButtons[i].Init(OnItemTypeButtonClick);
			}
		}

		public override void Open()
		{
			base.Open();
			modelPreviewManager.StartShow(playerMannequin, playerviewRect);
			
			// The preview model must contain a ShopMannequin child.
			manneqiun = modelPreviewManager.GetTargetModel().GetComponentInChildren<ShopMannequin>();
			manneqiun.Init(poolManager, databaseManager);

			// Every opening starts on Melee, and the controller then fills the category buttons
			// and the item list.
			controller.OnCategorySelect(ShopCategory.Melee);
		}

		public override void Close()
		{
			base.Close();

			if (manneqiun)
			{
				manneqiun.gameObject.SetActive(true);
			}

			manneqiun.DeInit();
			modelPreviewManager.StopShow();
		}

		public override void OnFocus()
		{
			base.OnFocus();

			if (manneqiun)
			{
				manneqiun.gameObject.SetActive(true);
			}
		}

		public override void OnFocusLost()
		{
			base.OnFocusLost();

			if (manneqiun)
			{
				manneqiun.gameObject.SetActive(false);
			}
		}

		public void UpdateCategoryButtons(ShopCategory category)
		{
			for (int i = 0; i < itemTypeButtons.Count; i++)
			{
				itemTypeButtons[i].Refresh(category == itemTypeButtons[i].GetCategory());
			}
		}

		/// <summary>
		/// Earlier buttons are reused, and new ones come from the pool. Surplus buttons are trimmed
		/// from the end, for example 8 buttons for 5 items returns 3. The first item is highlighted
		/// and then selected through the controller.
		/// </summary>
		public void UpdateItemList(List<ShopItemInfoView> items)
		{
			bottomScroll.ClearItems();

			for (int i = 0; i < items.Count; i++)
			{
				ItemViewButton itemView;

				if (i < itemButtons.Count)
				{
					itemView = itemButtons[i];
				}
				else
				{
					itemView = poolManager.GetFromPool(itemViewButtonPrefab);
					itemView.gameObject.SetActive(true);
					itemView.transform.SetParent(itemContentPanel);
					itemView.transform.localPosition = Vector3.zero;
					itemView.transform.localScale = Vector3.one;
					itemButtons.Add(itemView);
				}

				itemView.Init(items[i], OnItemButtonClick);
				itemView.Refresh(i == 0);
			}

			int difference = itemButtons.Count - items.Count;
			for (int i = 0; i < difference; i++)
			{
				poolManager.ReturnToPool(itemButtons[itemButtons.Count - 1]);
				itemButtons.RemoveAt(itemButtons.Count - 1);
			}

			if (items.Count > 0)
			{
				itemInfoPanel.gameObject.SetActive(true);
				// Goes through the controller, which calls UpdateItem to fill the info panel and
				// the mannequin.
				controller.OnItemSelect(items[0].Name);
			}
			else
			{
				itemInfoPanel.gameObject.SetActive(false);
			}

			// The scroll is cleared at the start and given the final button list here, so it
			// matches the visible buttons.
			bottomScroll.SetItems(itemButtons.ConvertAll<IScrollSelectable>(input => input));
		}

		public void UpdateItem(ShopItemInfoView item)
		{
			foreach (var w in itemButtons)
			{
				// Buttons are matched to the item by name, and the matching one also becomes the
				// scroll's selection.
				bool selected = item.Name == w.GetItemInfo();
				w.Refresh(selected);

				if(selected)
				{
					bottomScroll.SetSelectedItem(w);
				}
			}

			itemInfoPanel.Init(item);
			itemInfoPanel.RepaintCurrencyIcon(item.CurrencyName == "Currency/Gems" ? gemSprite : moneySprite);
			// Dresses the mannequin from the controller's equipped list, built with this item's
			// name as the preview id.
			RedressMannequin(controller.GetEquipedItems(item.Name), item.ShopPreviewAnim);
		}

		public void OnBuyItem(ShopItemInfoPanel itemInfoPanel)
		{
			controller.OnBuyItem(itemInfoPanel.GetItemInfoView());
		}

		public void OnEquipItem(ShopItemInfoPanel itemInfoPanel)
		{
			controller.OnEquipItem(itemInfoPanel.GetItemInfoView());
		}

		public void OnUnequipItem(ShopItemInfoPanel itemInfoPanel)
		{
			controller.OnUnequipItem(itemInfoPanel.GetItemInfoView());
		}

		public void OnBuyAmmo(ShopItemInfoPanel itemInfoPanel)
		{
			controller.OnBuyAmmoForItem(itemInfoPanel.GetItemInfoView());
		}

		/// <summary>
		/// Resets to the default look before applying items, so nothing from an earlier item
		/// remains. Items of type Other are ignored, and animation plays only when one is given.
		/// </summary>
		private void RedressMannequin(List<ShopItemInfoView> items, ShopPreviewAnimationInfo animationInfo = null)
		{
			manneqiun.RedressToDefault();

			for (int i = 0; i < items.Count; i++)
			{
				switch (items[i].ItemType)
				{
					case ShopItemType.Other:
						break;
					case ShopItemType.Weapon:
						manneqiun.SetWeaponModel(items[i].ShopModel);
						break;
					case ShopItemType.Clothes:
						manneqiun.PutCloth(controller.GetItemInfo(items[i].Name) as Common.Clothes.ClothesInfo);
						break;
					case ShopItemType.Accessory:
						manneqiun.PutAccessory(controller.GetItemInfo(items[i].Name) as Common.Clothes.ClothesInfo);
						break;
					default:
						break;
				}
			}

			if (animationInfo == null)
				return;

			manneqiun.Animate(animationInfo.AnimationClip, animationInfo.AnimationType);
		}

		private void OnItemTypeButtonClick(ShopCategory category)
		{
			controller.OnCategorySelect(category);
		}

		private void OnItemButtonClick(string itemName)
		{
			controller.OnItemSelect(itemName);
		}
	}
}
