using System.Collections.Generic;
using Brarorix.Top.Global.Shop;
using UnityEngine;

namespace Brarorix.Top.Global.ShopUIPanel
{
	/// <summary>
	/// View model of one shop item, built by ShopUIController from the database, storage and
	/// slots, and shown by the item buttons and the item info panel.
	/// </summary>
	public class ShopItemInfoView
	{
		public string Name;
		public ShopCategory Category;
		/// <summary>
		/// Null when the item has no preview animation.
		/// </summary>
		public ShopPreviewAnimationInfo ShopPreviewAnim;
		public ShopItemType ItemType;
		public int LevelReq;
		public int LevelCurrent;
		public Sprite Icon;
		public string CurrencyName;
		public int Price;
		public string Caption;
		public string Descr;
		public GameObject ShopModel;

		public bool HasAmmo;
		public string AmmoName;
		public int AmmoClipSize;
		public int MaxAmmo;
		public int AmmoPrice;
		public string AmmoCurrencyName;
		public int AmmoCount;

		public bool HasCount;
		public int Count;
		public int MaxCount;

		public bool IsAutoEquipped;
		public bool IsPurchased;
		public bool IsEquiped;

		/// <summary>
		/// Filled once when the view is built; a stat type may appear only once.
		/// </summary>
		public Dictionary<ShopItemStatType, float> Stats = new Dictionary<ShopItemStatType, float>();
	}
}
