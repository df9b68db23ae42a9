/*
 * Drives the in-game HUD view. After dependency resolution it sizes a sprite buffer for the weapon
 * selector. Repainting fills that buffer from the inventory so the current weapon sits in the
 * middle slot. Mark, blood and message calls pass straight to the view. The level-up button
 * follows stored skill points on open and level-up events afterwards. Update polls the quest timer
 * and, no more than once per second of unscaled time and never while paused, whether an ad reward
 * is ready for the free-gems button.
 */
using System.Collections.Generic;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.PanelManager.UI;
using Brarorix.Top.Global.Ads;
using Brarorix.Top.Global.Storage;
using Brarorix.Top.Global.TimeScale;
using Brarorix.Top.Mission.Inventory;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.Player.ExpManager;
using Brarorix.Top.Mission.QuestManager;
using UnityEngine;
using Brarorix.Injectro.Core;

namespace Brarorix.Top.Mission.CommonGameUI
{
	[Singleton]
	[PostResolveDependency(typeof(ICommonGameView), typeof(IStorageManager), typeof(IExpManager))]
	public class CommonGameUIController : BaseUIController, ICommonGameUIController, IPostResolved
	{
		[Inject] private ICommonGameView view;
		[Inject] private IInventoryManager inventoryManager;
		[Inject] private IExpManager expManager;
		[Inject] private IStorageManager storageManager;
		[Inject] private IQuestManager questManager;
		[Inject] private IAdsManager adsManager;
		[Inject] private ITimeScaleManager timeScaleManager;
		
		private const float AdsCheckPeriod = 1f;
		
		private	List<Sprite> weaponSprites = new List<Sprite>();
		private Sprite[] selectorSprites;
		private int centerItemIndex;
		private int currentWeaponIndex;

		private bool isFreeGemBtnActive = false;
		private float lastAdsCheckTime;

		public void PostResolved()
		{
			ClearMark();
			
			int itemsCnt = view.GetSelectorItemsCount();
			selectorSprites = new Sprite[itemsCnt];
			// Index of the middle slot; integer division gives 2 for both 5 and 4 slots.
			centerItemIndex = itemsCnt / 2;
			
			expManager.AddListener<PlayerLevelUpEvent>(OnPlayerLevelUp, EventContextType.Scene);
		}

		public override void OnOpen()
		{
			base.OnOpen();

			view.ShowLevelUpButton(storageManager.SkillPoints > 0);
			isFreeGemBtnActive = adsManager.IsRewardReady();
			view.ToggleFreeGemsButton(isFreeGemBtnActive);
		}

		public void RepaintScrollableSelector()
		{
			weaponSprites.Clear();
			inventoryManager.GetAllEquippedWeaponsSprites(ref weaponSprites, out currentWeaponIndex);

			// Rotates the equipped list so the current weapon lands in the centre slot, wrapping
			// at both ends. Example with 5 slots, 3 weapons and current index 1: offset is 1, so
			// the slots show weapons 2, 0, 1, 2, 0 and slot 2 holds weapon 1. Needs at least one
			// sprite, because the modulo divides by the count.
			int offset = centerItemIndex - currentWeaponIndex;

			for (int i = 0; i < selectorSprites.Length; i++)
			{
				int index = i - offset + weaponSprites.Count;
				index %= weaponSprites.Count;
				selectorSprites[i] = weaponSprites[index];
			}

			view.SetSelectorSprites(selectorSprites);
		}

		public void ScrollableSelectorSwitch(bool toRight)
		{
			// The direction flag is passed inverted to the inventory; the repaint then centres
			// whatever weapon became current.
			inventoryManager.SwitchWeapon(!toRight);
			RepaintScrollableSelector();
		}

		public void SetMarkPosition(Vector3 screenPoint, int distance)
		{
			view.SetMarkPosition(screenPoint);
			view.SetMarkDistanceText($"{distance} M");
		}

		public void ClearMark()
		{
			view.ClearMark();
		}

		public void EmitUIBlood()
		{
			view.EmitUIBlood();
		}

		public bool CanOpenWeaponSelectors()
		{
			return inventoryManager.CanChangeWeapon();
		}

		public void CreateInGameMessage(string msg, MessageType messageType, Sprite icon)
		{
			view.CreateInGameMessage(msg, messageType, icon);
		}

		private void OnPlayerLevelUp(PlayerEventParametrs playerEvent)
		{
			view.ShowLevelUpButton(true);
		}

		private void Update()
		{
			UpdateQuestTimer();
			UpdateFreeGemsButton();
		}

		private void UpdateQuestTimer()
		{
			float timer = 0;
			if (questManager.GetQuestTimer(out timer))
			{
				view.SetQuestTimer(timer);
				view.ShowQuestTimer(true);
			}
			else
			{
				view.ShowQuestTimer(false);
			}
		}

		private void UpdateFreeGemsButton()
		{
			// Don't need this so check every frame, but in 1 sec
			if (timeScaleManager.IsPause() || Time.unscaledTime - lastAdsCheckTime < AdsCheckPeriod)
			{
				return;
			}

			// lastAdsCheckTime starts at 0, so the first check runs once unscaled time passes one
			// second. The view is touched only when readiness flips, so repeated checks with the
			// same result change nothing on screen.
			bool gemBonusAvailable = adsManager.IsRewardReady();
			lastAdsCheckTime = Time.unscaledTime;

			if (gemBonusAvailable != isFreeGemBtnActive)
			{
				view.ToggleFreeGemsButton(gemBonusAvailable);
				isFreeGemBtnActive = gemBonusAvailable;
			}
		}
	}
}
