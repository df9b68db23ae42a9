using System;
using UnityEngine;
using UnityEngine.UI;

namespace Brarorix.Top.Global.ShopUIPanel
{
	/// <summary>
	/// Details of the selected shop item: caption, description, price, stats and ammo. Its buttons
	/// hand the shown item to the parent ShopView (buy, equip, unequip, buy ammo).
	/// </summary>
	public class ShopItemInfoPanel : MonoBehaviour
	{
		/// <summary>
		/// One stat row; the fill shows the value against the stat's maximum in the shop.
		/// </summary>
		[Serializable]
		public class StatLine
		{
			public ShopItemStatType StatType;
			public GameObject Root;
			public Image Fill;
		}

		[SerializeField] private Image icon;
		[SerializeField] private Image currencyIcon;
		[SerializeField] private Text captionText;
		[SerializeField] private Text descrText;
		[SerializeField] private Text priceText;
		[SerializeField] private Text levelText;
		[SerializeField] private Text countText;
		[SerializeField] private GameObject ammoPanel;
		[SerializeField] private Text ammoText;
		[SerializeField] private Text ammoPriceText;
		[SerializeField] private Button buyButton;
		[SerializeField] private Button equipButton;
		[SerializeField] private Button unequipButton;
		[SerializeField] private Button buyAmmoButton;
		[SerializeField] private StatLine[] statLines = new StatLine[0];

		private ShopItemInfoView itemView;
		private ShopView shopView;

		private void Awake()
		{
			shopView = GetComponentInParent<ShopView>();
			buyButton.onClick.AddListener(() => shopView.OnBuyItem(this));
			equipButton.onClick.AddListener(() => shopView.OnEquipItem(this));
			unequipButton.onClick.AddListener(() => shopView.OnUnequipItem(this));
			buyAmmoButton.onClick.AddListener(() => shopView.OnBuyAmmo(this));
		}

		public void Init(ShopItemInfoView view)
		{
			itemView = view;

			if (view.Icon)
			{
				icon.sprite = view.Icon;
			}

			captionText.text = view.Caption;
			descrText.text = view.Descr;
			priceText.text = view.Price.ToString();
			levelText.text = view.LevelReq.ToString();
			countText.gameObject.SetActive(view.HasCount);
			countText.text = view.Count + "/" + view.MaxCount;

			// A level below the requirement shows the buy button but does not let it work.
			buyButton.gameObject.SetActive(!view.IsPurchased);
			buyButton.interactable = view.LevelCurrent >= view.LevelReq;
			equipButton.gameObject.SetActive(view.IsPurchased && !view.IsEquiped && !view.IsAutoEquipped);
			unequipButton.gameObject.SetActive(view.IsPurchased && view.IsEquiped && !view.IsAutoEquipped);

			ammoPanel.SetActive(view.HasAmmo);
			if (view.HasAmmo)
			{
				ammoText.text = view.AmmoCount + "/" + view.MaxAmmo;
				ammoPriceText.text = view.AmmoPrice.ToString();
				buyAmmoButton.interactable = view.AmmoCount < view.MaxAmmo;
			}

			foreach (var line in statLines)
			{
				bool hasStat = view.Stats.TryGetValue(line.StatType, out float value);
				line.Root.SetActive(hasStat);
				if (hasStat)
				{
					line.Fill.fillAmount = value / ShopUIController.GetStatMaxValue(line.StatType);
				}
			}
		}

		public void RepaintCurrencyIcon(Sprite sprite)
		{
			currencyIcon.sprite = sprite;
		}

		public ShopItemInfoView GetItemInfoView()
		{
			return itemView;
		}
	}
}
