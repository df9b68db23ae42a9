/*
 * View contract for tutorial overlays: it shows or hides the description and the two skip buttons,
 * sets the description text, and points at a RectTransform on a given canvas using a pointer
 * style.
 */
using Brarorix.Injectro.Core;
using UnityEngine;
using Brarorix.Top.Common.PanelManager.UI;

namespace Brarorix.Top.Mission.Tutorial
{
	public interface ITutorialView : IView, IBean
	{
		void ToggleDescription(bool status);
		void SetPointerArea(Canvas targetCanvas, RectTransform targetTransform, TutorialPointerType pointerType);
		void SetAreaDescription(string description);
        void ToggleSkipTutorialButton(bool status);
        void ToggleGameTutorialSkipButton(bool status);
	}
}
