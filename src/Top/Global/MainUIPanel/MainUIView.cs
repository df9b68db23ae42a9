/*
 * Main menu screen. It opens other panels from its buttons and shows a dressed, animated mannequin
 * as a preview. When it gains focus it starts a model preview, takes the ShopMannequin from the
 * spawned model, and initialises it. Only then does it ask the controller to dress the mannequin.
 * When it loses focus it tears the preview down. The map button appears only when a map exists,
 * and the cheats button is hidden outside debug builds. The controller's timer sends animation
 * requests back through AnimatePreviewModel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Clothes;
using Brarorix.Top.Common.Database;
using Brarorix.Top.Common.ModelPreview;
using Brarorix.Top.Common.PanelManager;
using Brarorix.Top.Common.PanelManager.UI;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Global.CanvasManager;
using Brarorix.Top.Global.MenuUI.InfoUIPanel;
using Brarorix.Top.Global.MenuUI.Options.OptionsUIPanel;
using Brarorix.Top.Global.Shop;
using Brarorix.Top.Global.ShopUIPanel;
using Brarorix.Top.Mission.DailyTasksUIPanel;
using Brarorix.Top.Mission.SkillUIPanel;
using Brarorix.Top.Global.Map;
using Brarorix.Top.Common.Map;

namespace Brarorix.Top.Global.MainUIPanel
{
	public class MainUIView : BaseView, IMainUIView
	{
		[SerializeField] Image saleImage;
		[SerializeField] Button mapButton;
		[SerializeField] Button cheatsButton;
		[Space]
		[SerializeField] RectTransform playerPlace;
		[SerializeField] GameObject mannequinPrefab;

		[Inject] IMapView iMapView;
		[Inject] IInfoView iInfoView;
		[Inject] IShopView iShopView;
		[Inject] ISkillView iSkillView;
		[Inject] IOptionsUIView optionsUIView;
		[Inject] IDailyTaskView iDailyTaskView;
		[Inject] IMainUIController controller;
		[Inject] ICanvasManager canvasManager;
		[Inject] IMapManager mapManager;
		[Inject] IModelPreviewManager modelPreviewManager;
		[Inject] IPoolManager poolManager;
		[Inject] IDatabaseManager databaseManager;

		ShopMannequin mannequinInstance;

		public override void Open()
		{
			base.Open();
			mapButton.gameObject.SetActive(mapManager.IsHaveMap());
			// The cheats button is only ever hidden here. In debug builds it keeps whatever active
			// state it already has.
			if (!Debug.isDebugBuild)
			{
				cheatsButton.gameObject.SetActive(false);
			}
		}

		public override void OnFocus()
		{
			base.OnFocus();
			modelPreviewManager.StartShow(mannequinPrefab.gameObject, playerPlace);
			// The mannequin must be set before controller.OnModelShow, which calls back into
			// DressPreviewModel and uses it without a null check.
			mannequinInstance = modelPreviewManager.GetTargetModel().GetComponentInChildren<ShopMannequin>();
			mannequinInstance.Init(poolManager, databaseManager);
			controller.OnModelShow();
		}

		public override void OnFocusLost()
		{
			base.OnFocusLost();
			// This guards against a focus loss when no preview is running, so StopShow and DeInit
			// are not called twice.
			if (mannequinInstance)
			{
				mannequinInstance.DeInit();
				modelPreviewManager.StopShow();
				mannequinInstance = null;
			}
		}

		public override IUIController GetCurrentController()
		{
			return controller;
		}

		public override ViewType GetViewType() => ViewType.Content;
		
		#region ButtonClicks
		public void ContinueGameButtonClick()
		{
			canvasManager.OpenSceneView();
		}

		public void ShopButtonClick()
		{
			iShopView.Open();
		}

		public void SkillsButtonClick()
		{
			iSkillView.Open();
		}

		public void DailyTasksButtonClick()
		{
			iDailyTaskView.Open();
		}

		public void SettingsButtonClick()
		{
			optionsUIView.Open();
		}

		public void InfoButtonClick()
		{
			iInfoView.Open();
		}

		public void MapButtonClick()
		{
			iMapView.Open();
		}

		public void ExitButtonClick()
		{
			controller.Exit();
		}
		#endregion

		public void ActivateSaleImage(bool state)
		{
			saleImage.gameObject.SetActive(state);
		}

		/// <summary>
		/// Sorts the items into clothes and accessories because the mannequin takes them as two
		/// separate lists. An item of any other ClothesType is left out.
		/// </summary>
		public void DressPreviewModel(List<ClothesInfo> clothesInfos)
		{
			var clothes = new List<ClothesInfo>();
			var accessories = new List<ClothesInfo>();
			for (var i = 0; i < clothesInfos.Count; i++)
			{
				var clothesInfo = clothesInfos[i];
				switch (clothesInfo.ClothesType)
				{
					case ClothesType.Clothes:
						clothes.Add(clothesInfo);
						break;
					case ClothesType.Accessory:
						accessories.Add(clothesInfo);
						break;
				}
			}
			
			mannequinInstance.SetClothes(clothes);
			mannequinInstance.SetAccessories(accessories);
		}

		public void AnimatePreviewModel(AnimationClip clip, ShopPreviewAnimationType animationType)
		{
			// The controller's timer runs whenever the panel is open, even without focus, so a
			// request can arrive when no mannequin exists. It is ignored in that case.
			if (mannequinInstance)
			{
				mannequinInstance.Animate(clip, animationType);
			}
		}
	}
}
