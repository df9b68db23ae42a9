/*
 * Controller for the default gameplay view. It caches the interact button's visibility and type so
 * the view is touched only on change, and picks the button sprite from an inspector list. It shows
 * the aerostat bind or unbind button and passes screen clicks to aim assist. After
 * ActivateHitMark, each Update fades the hit mark until half a second has passed.
 */
using System;
using Brarorix.Top.Common.PanelManager.UI;
using UnityEngine;
using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.Camera;

namespace Brarorix.Top.Mission.DefaultUI
{
	[Singleton]
	public class DefaultUIController : BaseUIController, IDefaultUIController, IPostResolved
	{
		private const float HitMarkFadePeriod = 0.5f;

		[Serializable]
		private class InteractSprite
		{
			public InteractButtonType InteractButtonType;
			public Sprite Sprite;
		}

		[SerializeField] private InteractSprite[] interactButtonSprites;

		[Inject] private IDefaultView view;
		[Inject] private IAimAssistManager aimAssistManager;

		private bool currentInteractButtonStatus;
		private InteractButtonType currentInteractButtonType;
		private bool hitMarkStatus;

		private float hitMarkAlpha;
		private float hitMarkTimer;

		public void PostResolved()
		{
			view.ToggleInteractButton(false);
			// With the default None, both aerostat buttons start hidden.
			ToggleAerostatButton(AerostatButtonType.None);
		}

		public override void OnOpen()
		{
			base.OnOpen();

			view.ControllHitMark(false, 0);
			hitMarkStatus = false;
		}

		public void ToggleInteractButton(bool status)
		{
			if (status == currentInteractButtonStatus)
			{
				return;
			}

			view.ToggleInteractButton(status);
			currentInteractButtonStatus = status;
		}

		public void ToggleAerostatButton(AerostatButtonType newType = AerostatButtonType.None)
		{
			view.ToggleAerostatBind(newType == AerostatButtonType.Bind);
			view.ToggleAerostatUnbind(newType == AerostatButtonType.Unbind);
		}

		public void ActivateHitMark()
		{
			view.ControllHitMark(true, 1);
			hitMarkStatus = true;
			hitMarkAlpha = 1;
			hitMarkTimer = 0;
		}

		public void OnScreenClick(Vector3 screenPoint)
		{
			aimAssistManager.ClickedOnScreen(screenPoint);
		}

		public void ChangeInteractButtonType(InteractButtonType newType)
		{
			// The cached type starts at the enum's default value, so a first request for that
			// value sets no sprite.
			if (currentInteractButtonType == newType)
			{
				return;
			}

			for (int i = 0; i < interactButtonSprites.Length; i++)
			{
				InteractSprite sprite = interactButtonSprites[i];

				if (sprite.InteractButtonType == newType)
				{
					view.SetInteractButtonSprite(sprite.Sprite);
					currentInteractButtonType = newType;
					return;
				}
			}

			// Reached only when no entry in interactButtonSprites matches; the cached type stays
			// unchanged.
			throw new Exception($"Sprite for interact button with type '{newType}' not assigned.");
		}

		public void SetCrosshairScatter(float value)
		{
			view.SetCrosshairScatter(value);
		}

		private void Update()
		{
			ControllHitMark();
		}

		private void ControllHitMark()
		{
			if (!hitMarkStatus)
			{
				return;
			}

			// Lerp compounds on the previous alpha. With 0.1 s frames, alpha goes 1, 0.8, 0.48,
			// 0.19, 0.04, then 0 once the timer ratio reaches 1. The mark hides after the timer
			// passes 0.5.
			hitMarkAlpha = Mathf.Lerp(hitMarkAlpha, 0, hitMarkTimer / HitMarkFadePeriod);
			view.ControllHitMark(true, hitMarkAlpha);

			hitMarkTimer += Time.deltaTime;
			if (hitMarkTimer > HitMarkFadePeriod)
			{
				hitMarkStatus = false;
				view.ControllHitMark(false, 0);
			}
		}
	}
}
