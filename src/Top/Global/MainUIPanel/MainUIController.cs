/*
 * Controller for the main menu panel. After the database is resolved, it matches the configured
 * animation names to their database records. It then plays a random one of them on the preview
 * model every ten seconds of unscaled time while the panel is open. It also hides the toolbar's
 * go-to-menu button while the panel is open and restores it on close. It fills the preview model
 * with the slot manager's equipped clothes when the view asks, and shows a yes/no prompt that
 * saves and quits when confirmed.
 */
using System.Collections.Generic;
using UnityEngine;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common;
using Brarorix.Top.Common.Clothes;
using Brarorix.Top.Common.Database;
using Brarorix.Top.Common.PanelManager;
using Brarorix.Top.Common.PanelManager.UI;
using Brarorix.Top.Common.YesNo;
using Brarorix.Top.Global.MenuUIToolbar;
using Brarorix.Top.Global.Preference;
using Brarorix.Top.Global.Shop;
using Brarorix.Top.Global.SlotsManager;
using Brarorix.Top.Global.Storage;

namespace Brarorix.Top.Global.MainUIPanel
{
	[Singleton, PostResolveDependency(typeof(IDatabaseManager))]
	public class MainUIController : BaseUIController, IMainUIController, IPostResolved
	{
		/// <summary>
		/// Seconds of unscaled time between preview animations, so pausing or slowing game time
		/// does not delay them.
		/// </summary>
		const float TimeBetweenAnimations = 10f;

		/// <summary>
		/// Reused buffer that OnModelShow clears and refills, so no new list is allocated each
		/// time.
		/// </summary>
		List<ClothesInfo> equippedClothes = new List<ClothesInfo>();
		[SerializeField, SelectiveString("ShopPreviewAnim")] string[] availableAnimations;
		/// <summary>
		/// Parallel to availableAnimations: slot j holds the database record whose name equals
		/// availableAnimations[j].
		/// </summary>
		ShopPreviewAnimationInfo[] previewAnimations;
		[Inject] IMainUIView mainUIView;
		[Inject] IPreferenceManager preferenceManager;
		[Inject] IMenuToolbarView menuToolbarView;
		[Inject] IYesNoView yesNoView;
		[Inject] IStorageManager storageManager;
		[Inject] IDatabaseManager databaseManager;
		[Inject] ISlotsManager slotsManager;

		float lastAnimateTime;
		YesNoViewConfig yesNoConfig;

		/// <summary>
		/// Scans every record of this type against every configured name. Each record fills the
		/// first slot whose name matches, and a slot whose name has no record stays null.
		/// </summary>
		public void PostResolved()
		{
			previewAnimations = new ShopPreviewAnimationInfo[availableAnimations.Length];
			var allAnimationsInfo = databaseManager.GetAllInfoByType<ShopPreviewAnimationInfo>();
			for (var i = 0; i < allAnimationsInfo.Count; i++)
			{
				var animationInfo = allAnimationsInfo[i];
				for (var j = 0; j < availableAnimations.Length; j++)
				{
					var animationName = availableAnimations[j];
					if (animationInfo.GetName() == animationName)
					{
						previewAnimations[j] = animationInfo;
						break;
					}
				}
			}
		}

		public MainUIController()
		{
			// The dialog config is built once and reused. Only the Yes action is set later, in
			// Exit, and No has no click action.
			yesNoConfig = new YesNoViewConfig()
			{
				FirstButtonConfig = new YesNoButtonConfig()
				{
					ButtonTextKey = "YES",
					IsHighlight = false,
					ClickAction = null
				},
				SecondButtonConfig = new YesNoButtonConfig()
				{
					ButtonTextKey = "NO",
					IsHighlight = true,
					ClickAction = null
				},
				MessageKey = "ARE YOU WANT TO QUIT?"
			};
		}

		public override void OnOpen()
		{
			base.OnOpen();
			menuToolbarView.SetGoToMenuButtonStatus(false);
		}

		public override void OnClose()
		{
			base.OnClose();
			menuToolbarView.SetGoToMenuButtonStatus(true);
		}

		public void Exit()
		{
			// Yes saves preferences through the emergency path before quitting, so changes are not
			// lost when the application closes.
			yesNoConfig.FirstButtonConfig.ClickAction = () =>
			{
				preferenceManager.EmergencySave();
				BrarorixUtils.ApplicationQuit();
			};
			yesNoView.OpenWithSpecificConfig(yesNoConfig);
		}

		/// <summary>
		/// Called by the view after it creates the mannequin, because DressPreviewModel needs that
		/// instance to exist.
		/// </summary>
		public void OnModelShow()
		{
			equippedClothes.Clear();
			slotsManager.GetAllEquippedClothes(ref equippedClothes);
			mainUIView.DressPreviewModel(equippedClothes);
		}

		void Update()
		{
			if (!IsOpened)
			{
				return;
			}

			ProcessAnimate();
		}

		void ProcessAnimate()
		{
			// lastAnimateTime starts at 0, so the first animation plays once unscaledTime reaches
			// 10 seconds. After that, one plays every 10 seconds while the panel is open.
			if (Time.unscaledTime - lastAnimateTime >= TimeBetweenAnimations)
			{
				// Random.Range with int arguments leaves out the maximum, so the index falls in
				// 0..Length-1.
				var randomAnimation = previewAnimations[Random.Range(0, availableAnimations.Length)];
				mainUIView.AnimatePreviewModel(randomAnimation.AnimationClip, randomAnimation.AnimationType);
				lastAnimateTime = Time.unscaledTime;
			}
		}
	}
}
