/*
 * Info panel for a property whose income can be collected. On top of the base property panel, it
 * sets the collect button's interactability, sprite and color from whether collecting is available
 * now. A help button toggles an ads help panel, and its sprite shows whether the next press will
 * open or close that panel. Closing the info panel always hides the help panel, so each time the
 * info panel opens, the help starts out hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Brarorix.Top.Global.LoadScene;

namespace Brarorix.Top.Global.Map
{
	[Serializable]
	public class PropertyCollectMapInfoPanel : BasePropertyMapInfoPanel
	{
		[SerializeField] Button collectButton;
		[SerializeField] Button adsHelpButton;
		[SerializeField] RectTransform adsHelpPanel;
		[Space()]
		[SerializeField] Sprite availableCollectSprite;
		/// <summary>
		/// ColorUsage(true, true) shows an alpha channel and an HDR picker in the inspector.
		/// </summary>
		[SerializeField, ColorUsage(true, true)] Color availableCollectColor;
		[SerializeField] Sprite disableCollectSprite;
		[SerializeField, ColorUsage(true, true)] Color disableCollectColor;
		[Space()]
		[SerializeField] Sprite openAdsHelpSprite;
		[SerializeField] Sprite closeAdsHelpSprite;

		public override void Init()
		{
			base.Init();
			adsHelpButton.onClick.AddListener(AdsHelpButtonClick);
		}

		public override void RepaintPanel(IBaseMapInfo mapInfo)
		{
			base.RepaintPanel(mapInfo);
			var collectMapInfo = (PropertyCollectMapInfo)mapInfo;
			// Availability sets the button's interactability, sprite and color together, so a
			// disabled button also looks disabled.
			collectButton.interactable = collectMapInfo.IsAvailableToCollect;
			collectButton.image.sprite = collectMapInfo.IsAvailableToCollect ? availableCollectSprite : disableCollectSprite;
			collectButton.image.color = collectMapInfo.IsAvailableToCollect ? availableCollectColor : disableCollectColor;
		}

		public override void ClosePanel()
		{
			base.ClosePanel();
			ToggleAdsHelpPanel(false);
		}

		void AdsHelpButtonClick()
		{
			// The panel's current active state is the toggle source, so no separate flag can drift
			// out of sync with it.
			ToggleAdsHelpPanel(!adsHelpPanel.gameObject.activeSelf);
		}

		void ToggleAdsHelpPanel(bool status)
		{
			adsHelpPanel.gameObject.SetActive(status);
			// While the help panel is open, the button shows the close sprite, and it shows the
			// open sprite otherwise.
			adsHelpButton.image.sprite = status ? closeAdsHelpSprite : openAdsHelpSprite;
		}
	}
}
