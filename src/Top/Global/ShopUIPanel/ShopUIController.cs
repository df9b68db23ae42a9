/*
 * Runs the shop panel logic for ShopView. The first OnOpen builds a static table of stat maxima
 * and the item lists for each category. After that, view calls for category, item, buy, ammo and
 * equip are turned into ShopItemInfoView objects through GetItemInfoView. Its per-name cache keeps
 * the static fields, while RefreshItemInfoView reloads level, purchase, equip and count state from
 * storage and slots on every request. The cache is cleared on close. Purchases go through
 * SpentCurrency, which either deducts the stored currency count or opens a yes/no prompt leading
 * to the in-app purchase view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brarorix.Top.Common.Database;
using Brarorix.Top.Common.PanelManager.UI;
using Brarorix.Top.Common.YesNo;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Item;
using Brarorix.Top.Common.Clothes;
using UnityEngine;
using Brarorix.Top.Global.Ads;
using Brarorix.Top.Global.Storage;
using Brarorix.Top.Global.SlotsManager;
using Brarorix.Top.Global.IAP;
using Brarorix.Top.Common.Weapon;
using Brarorix.Top.Common.Stats;
using Brarorix.Top.Global.Localization;
using Brarorix.Top.Global.Stats;
using Brarorix.Top.Global.Shop;
using Brarorix.Top.Common.ModelPreview;
using Brarorix.Top.Global.TimeTracking;
using Brarorix.Top.Global.Analytics;
using Brarorix.Top.Common.Items;

namespace Brarorix.Top.Global.ShopUIPanel
{
	[Singleton]
	public class ShopUIController : BaseUIController, IShopUIController
	{
		[SerializeField] private Sprite moneyCurrency;
		[SerializeField] private Sprite gemCurrency;
		[SerializeField] private Sprite warning;

		#region Dependencies

		[Inject]
		private IShopView shopView;

		[Inject]
		private IDatabaseManager databaseManager;

		[Inject]
		private IStorageManager storageManager;

		[Inject]
		private ILocalizationManager localisationManager;

		[Inject]
		private IStatsManager statsManager;

		[Inject]
		private IAdsManager adsManager;

		[Inject]
		private ISlotsManager slotsManager;

		[Inject]
		private ITimedAnalyticManager timedAnalyticsManager;

		[Inject]
		private IYesNoView yesNoView;

		[Inject]
		private IIAPView IAPView;

		[Inject]
		private IModelPreviewManager modelPreviewManager;

		#endregion

		private ShopCategory currentCategory = ShopCategory.Melee;
		/// <summary>
		/// Filled only when empty, in the first OnOpen, and kept across closes, so these lists are
		/// not rebuilt on later openings.
		/// </summary>
		private Dictionary<ShopCategory, List<ShopItemInfo>> itemsByCategory = new Dictionary<ShopCategory, List<ShopItemInfo>>();
		/// <summary>
		/// Keyed by item name; OnClose clears it, so static fields are rebuilt from the database
		/// and translations on the next opening.
		/// </summary>
		private Dictionary<string, ShopItemInfoView> itemViewsCache = new Dictionary<string, ShopItemInfoView>();

		/// <summary>
		/// Only stats listed here show up on clothes and get a database maximum; other clothes
		/// stats are left out of the view.
		/// </summary>
		private static Dictionary<string, ShopItemStatType> statsTypeMap = new Dictionary<string, ShopItemStatType>
		{
			[StatTypes.MaxHP] = ShopItemStatType.MaxHealth,
			[StatTypes.HPRegen] = ShopItemStatType.HealthRegen,
			[StatTypes.PistolDamage] = ShopItemStatType.PistolDamage
		};

		/// <summary>
		/// Static and filled lazily by the first OnOpen; GetStatMaxValue depends on it being built
		/// first.
		/// </summary>
		private static Dictionary<ShopItemStatType, float> statMaxValues;

		public override void OnOpen()
		{
			base.OnOpen();

            if (statMaxValues == null)
			{
				statMaxValues = new Dictionary<ShopItemStatType, float>();
				foreach (ShopItemStatType statType in Enum.GetValues(typeof(ShopItemStatType)))
				{
					// Each stat type starts at 100; types mapped in statsTypeMap are then replaced
					// by the matching StatTypeInfo's GetMaxArg, which must exist in the database.
					statMaxValues.Add(statType, 100);

					var statName = string.Empty;
					// Reverse lookup from shop stat type to stat name; the first matching key
					// wins.
					foreach (var it in statsTypeMap)
					{
						if (it.Value == statType)
						{
							statName = it.Key;
							break;
						}
					}

					if(!string.IsNullOrEmpty(statName))
					{
						statMaxValues[statType] = databaseManager.GetAllInfoByType<StatTypeInfo>().Find(x => x.GetName() == statName).GetMaxArg();
					}
				}
			}

			if (itemsByCategory.Count == 0)
			{
				List<IInfo> allEquippedItems = new List<IInfo>();
				slotsManager.GetAllEquippedItems(ref allEquippedItems);

				foreach (ShopCategory category in Enum.GetValues(typeof(ShopCategory)))
				{
					// One list per ShopCategory value, so later lookups by any category find a
					// list, even an empty one.
					itemsByCategory.Add(category, databaseManager.GetAllInfoByShopCategory<ShopItemInfo>(category));
				}
			}

			if (adsManager.IsInterstitialReady())
			{
				adsManager.ShowInterstitial();
			}

			timedAnalyticsManager.SendEvent(AnalyticsEventType.ShopOpen);
		}

		public override void OnClose()
		{
			base.OnClose();

			itemViewsCache.Clear();
		}

		public static float GetStatMaxValue(ShopItemStatType statType)
		{
			return statMaxValues[statType];
		}

		/// <summary>
		/// Needs itemsByCategory from OnOpen; the views keep the database order of the category
		/// list.
		/// </summary>
		public void OnCategorySelect(ShopCategory category = ShopCategory.Melee)
		{
			currentCategory = category;
			shopView.UpdateCategoryButtons(category);

			var itemInfs = itemsByCategory[category];
			shopView.UpdateItemList(itemInfs.ConvertAll(x => GetItemInfoView(x.GetName())));
		}

		public void OnItemSelect(string itemName)
		{
			shopView.UpdateItem(GetItemInfoView(itemName));
		}

		/// <summary>
		/// Nothing changes unless the currency is deducted first. Counted items gain one; other
		/// items are set to one and equipped at once.
		/// </summary>
		public void OnBuyItem(ShopItemInfoView itemView)
		{
			if (!SpentCurrency(itemView.CurrencyName, itemView.Price))
				return;

			if(itemView.HasCount)
			{
				storageManager.ChangeItemCount(itemView.Name, 1);
			}
			else
			{
				storageManager.SetItemCount(itemView.Name, 1);
				OnEquipItem(itemView);
			}
			
			shopView.UpdateItem(GetItemInfoView(itemView.Name));
			SetFullWeaponCartridgeOnBuy(itemView);
		}

		public void OnBuyAmmoForItem(ShopItemInfoView itemView)
		{
			if (!SpentCurrency(itemView.AmmoCurrencyName, itemView.AmmoPrice))
				return;

			// Adds one clip to the stored ammo, for example 30 + clip 12 = 42.
			storageManager.SetItemCount(itemView.AmmoName, storageManager.GetItemCount(itemView.AmmoName) + itemView.AmmoClipSize);
			shopView.UpdateItem(GetItemInfoView(itemView.Name));
		}

		public void OnEquipItem(ShopItemInfoView itemView)
		{
			slotsManager.EquipItem(itemView.Name);
			shopView.UpdateItem(GetItemInfoView(itemView.Name));
		}

		public void OnUnequipItem(ShopItemInfoView itemView)
		{
			slotsManager.UnequipItem(itemView.Name);
			shopView.UpdateItem(GetItemInfoView(itemView.Name));
		}

		public List<ShopItemInfoView> GetEquipedItems(string itemIdForPreview = null)
		{
			List<ShopItemInfoView> result = new List<ShopItemInfoView>();
			List<IInfo> allEquippedItems = new List<IInfo>();
			slotsManager.GetAllEquippedItems(ref allEquippedItems, itemIdForPreview);

			foreach (var info in allEquippedItems)
			{
				if (!string.IsNullOrEmpty(info.GetName()))
				{
					result.Add(GetItemInfoView(info.GetName()));
				}
			}

			return result;
		}

		public ShopItemInfo GetItemInfo(string name)
		{
			return databaseManager.GetInfo<ShopItemInfo>(name);
		}

		/// <summary>
		/// Both paths end in RefreshItemInfoView, so callers always get current storage and slot
		/// state whether or not the view was cached.
		/// </summary>
		private ShopItemInfoView GetItemInfoView(string itemName)
		{
			ShopItemInfoView infoView;

			if (itemViewsCache.ContainsKey(itemName))
			{
				infoView = itemViewsCache[itemName];
				RefreshItemInfoView(infoView);
			}
			else
			{ 
				ShopItemInfo info = databaseManager.GetInfo<ShopItemInfo>(itemName);
				infoView = new ShopItemInfoView();

				infoView.Name = info.GetName();
				infoView.Category = info.ShopCategory;

				// "None" or empty means no preview animation; ShopPreviewAnim then stays null, and
				// ShopView skips Animate.
				if (info.ShopPreviewAnim != "None" && info.ShopPreviewAnim != string.Empty)
				{
					infoView.ShopPreviewAnim = databaseManager.GetInfo<ShopPreviewAnimationInfo>(info.ShopPreviewAnim);
				}

				infoView.ItemType = GetShopItemType(info);
				infoView.LevelReq = info.LvlRequier;

				// Unity's object bool check skips missing or destroyed icons.
				if (info.Icon)
				{
					infoView.Icon = info.Icon;
				}

				infoView.CurrencyName = info.CurrencyName;
				infoView.Price = info.CurrencyPrice;
				infoView.Caption = localisationManager.Translate(info.TitleKey);
				infoView.Descr = localisationManager.Translate(info.DescriptionKey);
				infoView.ShopModel = info.ShopModel;
				infoView.HasAmmo = false;

				CastShopInfoStats(infoView, info);

				itemViewsCache.Add(itemName, infoView);
			}

			RefreshItemInfoView(infoView);
			return infoView;
		}

		/// <summary>
		/// Weapons are checked before clothes; clothes count as Accessory only for
		/// ClothesType.Accessory, and everything else is Other.
		/// </summary>
		private ShopItemType GetShopItemType(ShopItemInfo info)
		{
			if (info is WeaponInfo)
				return ShopItemType.Weapon;

			if (info is ClothesInfo)
			{
				if ((info as ClothesInfo).ClothesType != ClothesType.Accessory)
					return ShopItemType.Clothes;
				else
					return ShopItemType.Accessory;
			}

			return ShopItemType.Other;
		}

		private AmmoInfo GetAmmoTypeInfoForWeapon(string ammoName)
		{
			// Looks only in the Ammo category; CastShopInfoStats expects a match, since it reads
			// the price directly.
			return itemsByCategory[ShopCategory.Ammo].OfType<AmmoInfo>().FirstOrDefault(x => x.GetName() == ammoName);
		}

		/// <summary>
		/// The type checks are independent, so an info that matches several of them collects fields
		/// and stats from each block.
		/// </summary>
		private void CastShopInfoStats(ShopItemInfoView infoView, ShopItemInfo info)
		{
			if (info is WeaponInfo)
			{
				WeaponInfo weaponInfo = info as WeaponInfo;
				infoView.Stats.Add(ShopItemStatType.Damage, weaponInfo.Damage);
			}

			if (info is RangeWeaponInfo)
			{
				RangeWeaponInfo rangeWeaponInfo = info as RangeWeaponInfo;
				infoView.HasAmmo = true;
				infoView.AmmoName = rangeWeaponInfo.AmmoType;
				infoView.AmmoClipSize = rangeWeaponInfo.CartridgeClipSize;
				infoView.MaxAmmo = rangeWeaponInfo.MaxAmmo;
				if (rangeWeaponInfo.MaxAmmoStat != String.Empty && rangeWeaponInfo.MaxAmmoStat != StatTypes.None)
				{
					// Scales max ammo by one plus the stat value, for example 90 × (1 + 0.2) =
					// 108.
					infoView.MaxAmmo = Mathf.RoundToInt(infoView.MaxAmmo * (1 + statsManager.GetStatValue(rangeWeaponInfo.MaxAmmoStat)));
				}

				AmmoInfo ammoInfo = GetAmmoTypeInfoForWeapon(rangeWeaponInfo.AmmoType);
				infoView.AmmoPrice = ammoInfo.CurrencyPrice;
				infoView.AmmoCurrencyName = ammoInfo.CurrencyName;

				infoView.Stats.Add(ShopItemStatType.Speed, rangeWeaponInfo.FireRate);
				infoView.Stats.Add(ShopItemStatType.ClipSize, rangeWeaponInfo.CartridgeAmmo);
			}

			if (info is ClothesInfo)
			{
				foreach (var stats in (info as ClothesInfo).StatsUpgrade)
				{
					if (statsTypeMap.ContainsKey(stats.StatName))
					{
						infoView.Stats.Add(statsTypeMap[stats.StatName], stats.Modifier);
					}
				}
			}

			// Countable items are treated as always equipped; the stat bonus is truncated before
			// it is added, for example 3 + 2.7 gives 5.
			var itemInfo = info as ItemInfo;
			if(itemInfo != null)
			{
				infoView.IsAutoEquipped = true;
				infoView.HasCount = true;
				infoView.MaxCount = itemInfo.MaxCount;

				if (itemInfo.MaxCountStat != string.Empty && itemInfo.MaxCountStat != StatTypes.None)
				{
					infoView.MaxCount += (int)statsManager.GetStatValue(itemInfo.MaxCountStat);
				}
			}
		}

		/// <summary>
		/// Reloads only the state that changes through play. For counted items, IsPurchased means
		/// the count has reached MaxCount, for example 5 of 5.
		/// </summary>
		private void RefreshItemInfoView(ShopItemInfoView infoView)
		{
			infoView.LevelCurrent = storageManager.Lvl;
			infoView.IsPurchased = storageManager.IsItemBought(infoView.Name);
			infoView.IsEquiped = infoView.IsAutoEquipped || slotsManager.IsItemEquipped(infoView.Name);

			if (infoView.HasAmmo)
			{
				infoView.AmmoCount = storageManager.GetItemCount(infoView.AmmoName);
			}

			if(infoView.HasCount)
			{
				infoView.Count = storageManager.GetItemCount(infoView.Name);
				infoView.IsPurchased = infoView.Count >= infoView.MaxCount;
			}
		}

		/// <summary>
		/// Currency is stored as an item count. An equal balance is enough, for example 100 − 100 =
		/// 0. A short balance opens the prompt and charges nothing.
		/// </summary>
		private bool SpentCurrency(string currency, int value)
		{
			int itemCount = storageManager.GetItemCount(currency);
			if (itemCount < value)
			{
				// Gems choose the gem sprite and the IAP Gems tab; any other currency maps to
				// money and Credits.
				bool isGems = currency == "Currency/Gems";

				YesNoViewConfig yesNoConfig = new YesNoViewConfig
				{
					FirstButtonConfig = new YesNoButtonConfig
					{
						ButtonTextKey = "GET",
						IsHighlight = true,
						ButtonSprite = isGems ? gemCurrency : moneyCurrency,
						ClickAction = () => IAPView.Open(isGems ? IAPViewTab.Gems : IAPViewTab.Credits)
					},
					SecondButtonConfig = new YesNoButtonConfig
					{
						ButtonTextKey = "NO",
						IsHighlight = false,
						ClickAction = null
					},
					TopImage = warning,
					MessageKey = "GO TO SHOP"
				};

				yesNoView.OpenWithSpecificConfig(yesNoConfig);
				return false;
			}

			storageManager.SetItemCount(currency, itemCount - value);
			return true;
		}

		/// <summary>
		/// Loads the purchased weapon's RangeWeaponInfo and sets its loaded cartridge to the full
		/// clip size; items without ammo are skipped.
		/// </summary>
		private void SetFullWeaponCartridgeOnBuy(ShopItemInfoView shopItemInfo)
		{
			if (!shopItemInfo.HasAmmo)
				return;

			var weaponInfo = databaseManager.GetInfo<RangeWeaponInfo>(shopItemInfo.Name);
			if (weaponInfo != null)
			{
				weaponInfo.CartridgeAmmo = weaponInfo.CartridgeClipSize;
			}
		}
	}
}
