/*
 * View for default gameplay. It toggles the interact, aerostat, sprint and grenade buttons and
 * swaps the right-side control panel by type. It spreads crosshair parts outward for scatter and
 * sets the hit mark's visibility and alpha. It also turns touch-pad taps into screen clicks for
 * its controller. PostResolved must run before SetCrosshairScatter, because it records the default
 * positions that scatter scales from.
 */
using System;
using System.Collections.Generic;
using Brarorix.Top.Common.PanelManager.UI;
using UnityEngine;
using Brarorix.Injectro.Core;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Brarorix.Top.Mission.DefaultUI
{
	public class DefaultView : BaseView, IDefaultView
	{
		private const float MinDistanceToDrag = 10f;
		
		[Serializable]
		private class RightControll
		{
			public RightControllPanelType Type;
			public GameObject Panel;
			/// <summary>
			/// Whether the sprint button shows while this panel is active; defaults to shown.
			/// </summary>
			public bool SprintStatus = true;
		}
		
		[SerializeField] private Button interactButton;
		[SerializeField] private Button aerostatBindButton;
		[SerializeField] private Button aerostatUnbindButton;
		[SerializeField] private Button sprintButton;
		[SerializeField] private GameObject grenadeButon;

		[SerializeField] private GameObject crosshair;
		[SerializeField] private RightControll[] rightControllPanels;
		[SerializeField] private Image[] crosshairParts;

		[SerializeField] private CanvasGroup hitMark;
		
		[Inject] private IDefaultUIController controller;
		
		private readonly Dictionary<Image, Vector2> crosshairPartsDefaultPostions = new Dictionary<Image, Vector2>();
		
		private RightControll currentRightControllPanel;
		private PointerEventData downEventData;

		public override void PostResolved()
		{
			base.PostResolved();

			for (int i = 0; i < rightControllPanels.Length; i++)
			{
				rightControllPanels[i].Panel.SetActive(false);
			}

			for (int i = 0; i < crosshairParts.Length; i++)
			{
				Image part = crosshairParts[i];
				// Dictionary.Add throws if the same Image appears twice in crosshairParts.
				crosshairPartsDefaultPostions.Add(part, part.rectTransform.anchoredPosition);
			}
		}

		public override IUIController GetCurrentController()
		{
			return controller;
		}

		public override ViewType GetViewType()
		{
			return ViewType.Content;
		}

		public void ToggleInteractButton(bool status)
		{
			interactButton.gameObject.SetActive(status);
		}

		public void ToggleAerostatBind(bool status)
		{
			aerostatBindButton.gameObject.SetActive(status);
		}

		public void ToggleAerostatUnbind(bool status)
		{
			aerostatUnbindButton.gameObject.SetActive(status);
		}

		public void SetInteractButtonSprite(Sprite sprite)
		{
			interactButton.image.sprite = sprite;
		}

		public void ToggleCrosshair(bool status)
		{
			crosshair.SetActive(status);
		}

		public void ChangeRightContollPanel(RightControllPanelType type)
		{
			if (currentRightControllPanel != null)
			{
				if (currentRightControllPanel.Type == type)
				{
					return;
				}

				// The old panel is hidden and cleared before the search, so an unknown type throws
				// with no panel active.
				currentRightControllPanel.Panel.SetActive(false);
				currentRightControllPanel = null;
			}

			for (int i = 0; i < rightControllPanels.Length; i++)
			{
				RightControll panel = rightControllPanels[i];

				if (panel.Type == type)
				{
					panel.Panel.SetActive(true);
					// The first entry whose type matches wins.
					sprintButton.gameObject.SetActive(panel.SprintStatus);
					currentRightControllPanel = panel;
					break;
				}
			}

			if (currentRightControllPanel == null)
			{
				throw new Exception($"Not found right controll panel for type '{type}'.");
			}
		}

		public void SetCrosshairScatter(float value)
		{
			for (int i = 0; i < crosshairParts.Length; i++)
			{
				Image part = crosshairParts[i];
				// Scales from the stored default rather than the current position, so repeated
				// calls do not compound. Example: default (10, 0) with value 0.5 becomes (15, 0);
				// value 0 restores it.
				part.rectTransform.anchoredPosition = crosshairPartsDefaultPostions[part] * (1 + value);
			}
		}

		public void ControllHitMark(bool status, float alpha)
		{
			hitMark.gameObject.SetActive(status);
			hitMark.alpha = alpha;
		}

		public void SetGrenadeVisible(bool visible)
		{
			grenadeButon.SetActive(visible);
		}

		public void TouchPadPointerDown(BaseEventData eventData)
		{
			PointerEventData pointerEventData = eventData as PointerEventData;

			// Only the first pointer down is kept; later downs are ignored until that pointer
			// comes up.
			if (pointerEventData == null || downEventData != null)
			{
				return;
			}

			downEventData = pointerEventData;
		}

		public void TouchPadPointerUp(BaseEventData eventData)
		{
			PointerEventData pointerEventData = eventData as PointerEventData;

			// Ups from other pointers leave the tracked press in place.
			if (pointerEventData == null || 
				downEventData == null || 
				pointerEventData.pointerId != downEventData.pointerId)
			{
				return;
			}

			// A release counts as a click unless the pointer was dragging and ended more than 10
			// units from its press point. Example: press at (100, 100) and release at (105, 100)
			// is a click even while dragging.
			if (!(pointerEventData.dragging && Vector3.Distance(pointerEventData.pressPosition, pointerEventData.position) > MinDistanceToDrag))
			{
				controller.OnScreenClick(pointerEventData.position);
			}
			
			downEventData = null;
		}
	}
}
