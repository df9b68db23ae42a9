/*
 * Draws the purchase panel: tab switch buttons, a help line, one pooled item per available offer
 * and a rewarded-ad item for the currency tabs. Open and the switch buttons both go through
 * SwitchViewTab. It asks the controller to reload the tab, recolours the tab buttons, and updates
 * the toolbar shortcuts and the help text. The controller then calls back into ShowIAPs and
 * SetAdsStatus. Purchase and ad clicks first open a yes/no dialog and reach the controller only on
 * confirmation.
 */
using System;
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager.UI;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Common.YesNo;
using Brarorix.Top.Global.IAP;
using Brarorix.Top.Global.Localization;
using Brarorix.Top.Global.MenuUIToolbar;
using UnityEngine;
using UnityEngine.UI;

namespace Brarorix.Top.UI.IAP
{
	public class IAPView : BaseView, IIAPView
	{
		private const string BonusDefaultMessage = "Bonus +{0}%";
		private const string EnsureWatchAdsMessageId = "EnsureWatchAdsMessage";
		
		[SerializeField] private AdsViewItem adsViewItem;
		[SerializeField] private IAPViewItem viewItemPrefab;
		
		[SerializeField] private Sprite moneyAdsSprite;
		[SerializeField] private Sprite gemAdsSprite;
		[SerializeField] private Sprite moneySprite;
		[SerializeField] private Sprite gemSprite;
		
		[SerializeField] private Color selectedBackColor;
		[SerializeField] private Color unselectedBackColor;
		
		[SerializeField] private Color selectedBorderColor;
		[SerializeField] private Color unselectedBorderColor;

		[SerializeField] private HelpMessage[] helpMessages;
		[SerializeField] private RectTransform contentPlace;
		[SerializeField] private Text helpText;
		[SerializeField] private SwitchButton[] switchButtons;
		
		[Inject] private IIAPUIController iapUIController;
		[Inject] private ILocalizationManager localizationManager;
		[Inject] private IMenuToolbarView menuToolbarView;
		[Inject] private IPoolManager poolManager;
		[Inject] private IYesNoView yesNoView;

		private readonly List<IAPViewItem> viewItemIntances = new List<IAPViewItem>();

		/// <summary>
		/// None means no tab is shown, so the first SwitchViewTab after opening never takes the
		/// same-tab early return.
		/// </summary>
		private IAPViewTab currentViewTab = IAPViewTab.None;

		public override void PostResolved()
		{
			base.PostResolved();

			for (var i = 0; i < switchButtons.Length; i++)
			{
				var switchButton = switchButtons[i];
				// switchButton is declared inside the loop, so each listener keeps its own
				// button's tab.
				switchButton.Button.onClick.AddListener(() => { SwitchViewTab(switchButton.TabType); });
			}
		}

		public override IUIController GetCurrentController()
		{
			return iapUIController;
		}

		public override ViewType GetViewType()
		{
			return ViewType.Content;
		}

		public override void Open()
		{
			Open(IAPViewTab.Credits);
		}

		public void Open(IAPViewTab tab)
		{
			// An already open panel only switches tab; base.Open, the controller hooks and the
			// analytics event run once per opening.
			if (IsOpened)
			{
				if (currentViewTab != tab)
				{
					SwitchViewTab(tab);
				}
				return;
			}
			
			base.Open();
			
			iapUIController.OnOpen(tab);
			iapUIController.OpenPanelEvent();
			// Because currentViewTab is still None here, SwitchViewTab runs in full and calls the
			// controller's OnOpen again for the same tab.
			SwitchViewTab(tab);
		}

		public override void Close()
		{
			base.Close();
			// Forgotten, so the next Open repaints its tab even when it is the same one.
			currentViewTab = IAPViewTab.None;
			
			menuToolbarView.ChangeOpenMoneyIAPButton(false);
			menuToolbarView.ChangeOpenGemsIAPButton(false);
		}

		public void ShowIAPs(List<IAPInfo> infos)
		{
			// The item count is matched first so that index i always has an item.
			ResizeViewItems(infos.Count);
			for (int i = 0; i < infos.Count; i++)
			{
				var viewInfo = infos[i];
				var currentInstance = viewItemIntances[i];
				// The money icon is used only when the first reward is "Currency/Money"; every
				// other reward shows the gem icon.
				var currencySprite = viewInfo.FirstReward.Reward == "Currency/Money" ? moneySprite : gemSprite;
				// The translated text is used as a format string. For example, a VipBonusPercent
				// of 15 gives "Bonus +15%" when the translation keeps the {0} placeholder.
				var bonusMessage = string.Format(localizationManager.Translate(BonusDefaultMessage), viewInfo.VipBonusPercent);
				
				currentInstance.RepaintInfo(viewInfo);
				var iapName = viewInfo.NameKey == string.Empty ? string.Empty : localizationManager.Translate(viewInfo.NameKey);
				currentInstance.SetName(iapName);
				currentInstance.RepaintCurrencyIcon(currencySprite);
				currentInstance.RepaintBonusText(bonusMessage);
				// Pooled items may still hold an earlier offer's handler; clearing first keeps one
				// click to one purchase.
				currentInstance.GetItemButton().onClick.RemoveAllListeners();
				currentInstance.GetItemButton().onClick.AddListener(() => { IAPItemClick(viewInfo.Id); });
			}
		}

		public void SetAdsStatus(bool isReady)
		{
			adsViewItem.Button.interactable = isReady;
			
			adsViewItem.SandWatch.SetActive(!isReady);
			adsViewItem.LinesAnimation.SetActive(isReady);
		}

		public void ADSItemClick()
		{
			// The lambda reads currentViewTab when the user confirms, not when the dialog opens.
			yesNoView.OpenWithStandardConfig(EnsureWatchAdsMessageId, () =>
				iapUIController.AdsClicked(currentViewTab), null);
		}

		private void ResizeViewItems(int infosCount)
		{
			// Items are added or removed only at the end of the list. For example, 3 items and 5
			// offers take 2 from the pool; 5 items and 2 offers return the last 3.
			var difference = infosCount - viewItemIntances.Count;
			for (var i = 0; i < Mathf.Abs(difference); i++)
			{
				if (difference > 0)
				{
					var instance = poolManager.GetFromPool(viewItemPrefab);
					instance.transform.SetParent(contentPlace);
					instance.transform.localPosition = Vector3.zero;
					instance.transform.localScale = Vector3.one;
					viewItemIntances.Add(instance);
				}
				
				if (difference < 0)
				{
					var lastOne = viewItemIntances[viewItemIntances.Count - 1];
					poolManager.ReturnToPool(lastOne);
					viewItemIntances.Remove(lastOne);
				}
			}
		}

		private void SwitchViewTab(IAPViewTab newViewTab)
		{
			if (newViewTab == currentViewTab)
			{
				return;
			}

			iapUIController.OnOpen(newViewTab);

			currentViewTab = newViewTab;
			
			menuToolbarView.ChangeOpenMoneyIAPButton(currentViewTab == IAPViewTab.Credits);
			menuToolbarView.ChangeOpenGemsIAPButton(currentViewTab == IAPViewTab.Gems);
			
			RepaintSwitchButtons();

			var hMessage = GetHelpMessageForTab(newViewTab);
			helpText.text = hMessage;
			// A tab without a help entry gets an empty string, which hides the text.
			helpText.gameObject.SetActive(hMessage != string.Empty);

			RefreshADSItem(newViewTab);
		}

		private void RefreshADSItem(IAPViewTab viewTab)
		{
			// The reward figure comes from the controller's constants, so the label matches what
			// AdsClicked pays.
			var showAds = viewTab == IAPViewTab.Credits || viewTab == IAPViewTab.Gems;
			adsViewItem.ItemObject.SetActive(showAds);
			
			if(showAds)
			{
				adsViewItem.IconImage.sprite = viewTab == IAPViewTab.Credits ? moneyAdsSprite : gemAdsSprite;
				
				adsViewItem.CurrencyImage.sprite = viewTab == IAPViewTab.Credits ? moneySprite : gemSprite;

				adsViewItem.CurrencyText.text = (viewTab == IAPViewTab.Credits ? iapUIController.GetMoneyForAds() : iapUIController.GetGemsForAds()).ToString();
			}
		}
		
		private void IAPItemClick(string id)
		{
			yesNoView.OpenWithStandardConfig(
				"ARE YOU WANT TO BUY THIS?",
				() => iapUIController.IAPClicked(id), null
			);
		}

		private void RepaintSwitchButtons()
		{
			for (var i = 0; i < switchButtons.Length; i++)
			{
				var button = switchButtons[i];
				
				button.BackImage.color = currentViewTab == button.TabType 
					? selectedBackColor : unselectedBackColor;
				button.BorderImage.color = currentViewTab == button.TabType 
					? selectedBorderColor : unselectedBorderColor;
			}
		}

		private string GetHelpMessageForTab(IAPViewTab tabType)
		{
			// The first entry matching the tab wins; no match gives an empty string.
			for (var i = 0; i < helpMessages.Length; i++)
			{
				var builtInMessage = helpMessages[i];
				if (builtInMessage.TabType == tabType)
				{
					return localizationManager.Translate(builtInMessage.Message);
				}
			}

			return string.Empty;
		}
		
		[Serializable]
		private struct AdsViewItem
		{
			public GameObject ItemObject;
			public Image IconImage;
			public Image CurrencyImage;
			public Text CurrencyText;
			public Button Button;
			public GameObject SandWatch;
			public GameObject LinesAnimation;
		}

		[Serializable]
		private struct HelpMessage
		{
			public IAPViewTab TabType;
			public string Message;
		}

		[Serializable]
		private struct SwitchButton
		{
			public IAPViewTab TabType;
			public Image BackImage;
			public Image BorderImage;
			public Button Button;
		}
	}
}
