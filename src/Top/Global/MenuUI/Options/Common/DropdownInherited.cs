/*
 * Replaces the Dropdown's click blocker with a dimmed full-screen one. It is a stretched child of
 * the root canvas with its own sorted canvas, a raycaster, a half-transparent black image and a
 * button whose click hides the list.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Brarorix.Top.Global.MenuUI.Options.Common
{
    public class DropdownInherited : Dropdown
    {
        private const int DropdownBlockerOrder = 29999;

        protected override GameObject CreateBlocker(Canvas rootCanvas)
        {
            var blocker = new GameObject("Blocker", typeof(RectTransform));
            RectTransform blockerRect = blocker.GetComponent<RectTransform>();
            blockerRect.SetParent(rootCanvas.transform, false);

            // Anchors from 0 to 1 with a zero sizeDelta stretch the blocker over the whole canvas.
            blockerRect.anchorMin = Vector3.zero;
            blockerRect.anchorMax = Vector3.one;
            blockerRect.sizeDelta = Vector2.zero;

            Canvas blockCanvas = blocker.AddComponent(typeof(Canvas)) as Canvas;
            // The overriding canvas with a high fixed order draws the blocker above lower-ordered
            // canvases, and the raycaster lets it catch clicks there.
            blockCanvas.overrideSorting = true;
            blockCanvas.sortingOrder = DropdownBlockerOrder;

            blocker.AddComponent<GraphicRaycaster>();
            Image blockerImage = blocker.AddComponent<Image>();
            blockerImage.color = new Color(0, 0, 0, .5f);

            Button blockerButton = blocker.AddComponent<Button>();
            blockerButton.onClick.AddListener(Hide);

            return blocker;
        }

    }
}
