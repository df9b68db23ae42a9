/*
 * Map panel view. It turns pointer clicks into viewport coordinates for the controller, and it
 * animates and fills the info panel for the selected mark. Animator trigger hashes are computed
 * once in PostResolved. Each sort button gets a click handler that flips its state. Open resets
 * the info panel animation and marks every sort button active, which matches the ResetSort the
 * controller does on close. The info-panel class used for each kind of mark info is picked from
 * the info's runtime type.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager;
using Brarorix.Top.Common.PanelManager.UI;
using Brarorix.Top.Global.CanvasManager;

namespace Brarorix.Top.Global.Map
{
	public class MapView : BaseView, IMapView
	{
		const string OpenInfoPanelStateName = "Open";
		const string CloseInfoPanelStateName = "Close";
		const string ResetInfoPanelStateName = "Reset";
		/// <summary>
		/// Pointer travel in screen pixels beyond which a drag no longer counts as a click.
		/// </summary>
		const int MinDragValueForAbortClick = 10;

		[SerializeField] Animator infoPanelAnimator;
		[SerializeField] RectTransform mapRectTransform;
		[SerializeField] SortButton[] sortButtons;
		
		[Header("Info panels:")]
		[SerializeField] MissionMultiRewardInfoPanel missionMultiRewardInfoPanel;
		[SerializeField] MissionSingleRewadInfoPanel missionSingleRewadInfoPanel;
		[SerializeField] QuestRewadInfoPanel questRewadInfoPanel;
		[SerializeField] PropertyCollectMapInfoPanel propertyCollectMapInfoPanel;
		[SerializeField] PropertyBuyMapInfoPanel propertyBuyMapInfoPanel;

		[Inject] IMapUIController mapUIController;
		[Inject] ICanvasManager canvasManager;

		/// <summary>
		/// Info panel on display, or null when none is showing. Close and ShowInfoPanel check it
		/// before closing the panel.
		/// </summary>
		BaseMapInfoPanel activeMapInfoPanel;
		int openHash;
		int closeHash;
		int resetHash;

		public override void PostResolved()
		{
			base.PostResolved();
			openHash = Animator.StringToHash(OpenInfoPanelStateName);
			closeHash = Animator.StringToHash(CloseInfoPanelStateName);
			resetHash = Animator.StringToHash(ResetInfoPanelStateName);
			// This puts the info panel animator into its reset state before the view is first
			// shown.
			infoPanelAnimator.SetTrigger(resetHash);

			foreach (var sortButton in sortButtons)
			{
				// Each handler is passed its own SortButton instance, because a foreach variable
				// is new on every iteration.
				sortButton.Button.onClick.AddListener(() => SortButtonClick(sortButton));
			}

			missionMultiRewardInfoPanel.Init();
			missionSingleRewadInfoPanel.Init();
			questRewadInfoPanel.Init();
			propertyCollectMapInfoPanel.Init();
			propertyBuyMapInfoPanel.Init();
		}

		public override void Open()
		{
			base.Open();
			infoPanelAnimator.SetTrigger(resetHash);
			foreach (var sortButton in sortButtons)
			{
				sortButton.ToggleButton(true);
				sortButton.IsActive = true;
			}
		}

		public override void Close()
		{
			base.Close();
			mapUIController.ResetSort();
			if (activeMapInfoPanel != null)
			{
				activeMapInfoPanel.ClosePanel();
				activeMapInfoPanel = null;
			}

			// Clearing any pending Open and Close triggers keeps them from firing the next time
			// the view opens.
			infoPanelAnimator.ResetTrigger(openHash);
			infoPanelAnimator.ResetTrigger(closeHash);
		}

		public override IUIController GetCurrentController()
		{
			return mapUIController;
		}

		public override ViewType GetViewType() => ViewType.Content;

		#region ButtonClicks
		public void OnMapPointerClick(BaseEventData eventData)
		{
			// Events that are not pointer events are ignored. So is a drag that moves more than 10
			// pixels from the press point. A small drag still counts as a click.
			if (!(eventData is PointerEventData pointerEventData) || 
			    (pointerEventData.dragging && Vector2.Distance(pointerEventData.pressPosition, pointerEventData.position) > MinDragValueForAbortClick))
			{
				return;
			}
			
			RectTransformUtility.ScreenPointToLocalPointInRectangle(mapRectTransform, pointerEventData.position,
				pointerEventData.pressEventCamera, out var onMapPosition);
			// This converts the local point to a 0..1 position across the rect, measured from its
			// centre. For example, in an 800-pixel-wide rect, local x -400 gives 0, 0 gives 0.5
			// and 400 gives 1.
			var viewPortPosition = new Vector2((onMapPosition.x + mapRectTransform.rect.width / 2) / mapRectTransform.rect.width, (onMapPosition.y + mapRectTransform.rect.height / 2) / mapRectTransform.rect.height);
			mapUIController.OnMapClicked(viewPortPosition);
		}
		
		public void ShowInfoPanel(IBaseMapInfo info)
		{
			if (activeMapInfoPanel != null)
			{
				activeMapInfoPanel.ClosePanel();
			}

			// The Close trigger is reset here so that an earlier, unconsumed close does not undo
			// this open.
			infoPanelAnimator.SetTrigger(openHash);
			infoPanelAnimator.ResetTrigger(closeHash);
			// GetInfoPanelByInfo throws for an info type it does not know, so neither the Open
			// trigger nor a repaint leaves a panel recorded as active.
			var panel = GetInfoPanelByInfo(info);
			panel.RepaintPanel(info);

			activeMapInfoPanel = panel;
		}

		public void CloseInfoPanel()
		{
			// The Close trigger is only set when a panel is showing, so it is never queued while
			// nothing is open.
			if (activeMapInfoPanel != null)
			{
				infoPanelAnimator.SetTrigger(closeHash);
				infoPanelAnimator.ResetTrigger(openHash);
				activeMapInfoPanel.ClosePanel();
				activeMapInfoPanel = null;
			}
		}

		public void CloseInfoPanelButtonClick()
		{
			CloseInfoPanel();
			// The selection is cleared as well. Otherwise the next click on the same mark would be
			// taken as a deselect instead of reopening its panel.
			mapUIController.ResetSelectedMark();
		}

		public void PlayButtonClick()
		{
			canvasManager.OpenSceneView();
		}

		public void StartMissionButonClick()
		{
			mapUIController.StartMissionClicked();
		}

		public void BuyPropertyButtonClick()
		{
			mapUIController.BuyPropertyClicked();
		}

		public void CollectPropertyButtonClick()
		{
			mapUIController.CollectPropertyClicked();
		}

		public void WatchAdsButtonClick()
		{
			mapUIController.WatchAdsClicked();
		}
		#endregion

		void SortButtonClick(SortButton sortButton)
		{
			// An active button hides its icon types and an inactive one shows them again. After
			// that its state and sprite are flipped.
			if (sortButton.IsActive)
			{
				mapUIController.HideIconsBySortType(sortButton.Type);
			}
			else
			{
				mapUIController.ShowIconsBySortType(sortButton.Type);
			}

			sortButton.IsActive = !sortButton.IsActive;
			sortButton.ToggleButton(sortButton.IsActive);
		}
		
		/// <summary>
		/// The match is on the runtime type of the info. Each info type has exactly one panel
		/// field, and any other type throws.
		/// </summary>
		BaseMapInfoPanel GetInfoPanelByInfo(IBaseMapInfo mapInfo)
		{
			switch (mapInfo)
			{
				case MissionMultiRewardMapInfo _:
					return missionMultiRewardInfoPanel;
				case MissionSingleRewardMapInfo _:
					return missionSingleRewadInfoPanel;
				case QuestRewardMapInfo _:
					return questRewadInfoPanel;
				case PropertyCollectMapInfo _:
					return propertyCollectMapInfoPanel;
				case PropertyBuyMapInfo _:
					return propertyBuyMapInfoPanel;
			}

			throw new Exception($"Not found map info panel for info type:'{mapInfo.GetType()}'");
		}
		
		[Serializable]
		class SortButton
		{
			public Button Button;
			public IconSortButtonType Type;
			public Sprite ActiveSprite;
			public Sprite DisableSprite;
			/// <summary>
			/// This is runtime state only. Open sets it to true and each click flips it.
			/// </summary>
			[HideInInspector] public bool IsActive;

			public void ToggleButton(bool status)
			{
				Button.image.sprite = status ? ActiveSprite : DisableSprite;
			}
		}
	}
}
