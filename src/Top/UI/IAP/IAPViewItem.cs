/*
 * Shows one offer in the purchase list; IAPView takes these from a pool and refills them through
 * RepaintInfo and the setters, so each shown field is set again on reuse.
 */
using Brarorix.Top.Global.IAP;
using UnityEngine;
using UnityEngine.UI;

namespace Brarorix.Top.UI.IAP
{
	public class IAPViewItem : MonoBehaviour
	{
		[SerializeField] private RectTransform bestPricePanel;
		[SerializeField] private Text nameText;
		[SerializeField] private Text rewardCountText;
		[SerializeField] private Image currencyImage;
		[SerializeField] private Image iconImage;
		[SerializeField] private Image bigIconImage;
		[SerializeField] private Text bonusText;
		[SerializeField] private Text priceText;
		[SerializeField] private Button itemButton;
		[SerializeField] private GameObject rewardPanel;
		[SerializeField] private GameObject vipBonusPanel;

		public void RepaintInfo(IAPInfo iapViewInfo)
		{
			bestPricePanel.gameObject.SetActive(iapViewInfo.IsRecommend);
			rewardCountText.text = iapViewInfo.FirstReward.Count.ToString();
			iconImage.sprite = iapViewInfo.ContentSprite;
			bigIconImage.sprite = iapViewInfo.ContentSprite;
			priceText.text = iapViewInfo.Price;

			// Packages offers show the large icon instead of the small one and hide the reward
			// count panel; other tabs show the opposite.
			iconImage.gameObject.SetActive(iapViewInfo.ViewTab != IAPViewTab.Packages);
			bigIconImage.gameObject.SetActive(iapViewInfo.ViewTab == IAPViewTab.Packages);
			rewardPanel.gameObject.SetActive(iapViewInfo.ViewTab != IAPViewTab.Packages);
			// The VIP bonus panel is switched off on every repaint, regardless of the offer.
			vipBonusPanel.gameObject.SetActive(false);
		}

		public void SetName(string name)
		{
			nameText.text = name;
		}

		public void RepaintCurrencyIcon(Sprite currencySprite)
		{
			currencyImage.sprite = currencySprite;
		}

		public void RepaintBonusText(string bonusMessage)
		{
			bonusText.text = bonusMessage;
		}

		public Button GetItemButton()
		{
			return itemButton;
		}
	}
}
