/*
 * Shows the tutorial pop-up: a pointer panel that frames a UI target, a description panel with an
 * arrow placed beside that pointer, and skip buttons that forward to the tutorial manager. The
 * view starts closed, because PostResolved schedules Close. SetPointerArea chooses the active
 * pointer and stores the target. SetAreaDescription fills in the text. Both position their
 * elements only after a 0.1 s realtime delay, and the description layout reads currentPointer, so
 * SetPointerArea has to run first.
 */
using System.Collections;
using Brarorix.Concept.Global.Tutorial;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Brarorix.Top.Mission.Tutorial
{
    [Singleton]
    [PostResolveDependency]
    public class TutorialView : MonoBehaviour, ITutorialView, IView, IPostResolved
    {
        [SerializeField] private Pointer[] pointers;
        [SerializeField] private RectTransform descriptionPanel;
        [SerializeField] private Text descriptionText;
        [SerializeField] private ContentSizeFitter descriptionSizeFitter;
        [SerializeField] private Button skipTutorialButton;
        [SerializeField] private RectTransform descriptionArrow;
        [SerializeField] private Button gameTutorialSkipButton;

        [Inject] private ITutorialManager tutorialManager;

        /// <summary>
        /// Stays null until the first SetPointerArea call. Only this pointer's panel is left
        /// active.
        /// </summary>
        private Pointer currentPointer;
        /// <summary>
        /// Kept so the delayed UpdatePointerPosition reads the most recent target, even if several
        /// delayed updates are pending.
        /// </summary>
        private RectTransform lastTargetTransform;
        private Canvas lastTargetCanvas;
        /// <summary>
        /// Layout offsets are scaled by the screen size relative to this resolution, treating rect
        /// sizes as measured at 1920x1080.
        /// </summary>
        private static readonly Vector2 StandartResolution = new Vector2(1920, 1080);

        [System.Serializable]
        private class Pointer
        {
            public TutorialPointerType PointerType;
            public RectTransform PointerPanel;
            public Image PointerImage;
            public RectTransform PlaceForDescription;
        }

        public void PostResolved()
        {
            // MonoBehaviour.Invoke finds the method by its name string and waits in scaled time,
            // so renaming Close breaks this silently.
            Invoke("Close", 0.1f);
        }

        public void ToggleDescription(bool status)
        {
            descriptionPanel.gameObject.SetActive(status);
            descriptionArrow.gameObject.SetActive(status);
        }

        public void SetPointerArea(
            Canvas targetCanvas,
            RectTransform targetTransform,
            TutorialPointerType pointerType)
        {
            if (currentPointer != null) currentPointer.PointerPanel.gameObject.SetActive(false);
            // Throws if no pointer has this type; the previous panel has already been hidden by
            // then.
            currentPointer = GetPointerByType(pointerType);
            currentPointer.PointerPanel.gameObject.SetActive(true);

            // Pointers without an image only show their panel and do not track the target.
            if (currentPointer.PointerImage != null)
            {
                lastTargetTransform = targetTransform;
                lastTargetCanvas = targetCanvas;
                // A realtime wait lets the update run while Time.timeScale is 0. Each call starts
                // a new coroutine.
                StartCoroutine(RealtimeInvoke(UpdatePointerPosition, 0.1f));
            }
        }

        public void SetAreaDescription(string description)
        {
            descriptionText.text = description;
            // Forces the fitter to resize the panel to the new text now, so the delayed
            // positioning reads the updated rect size.
            descriptionSizeFitter.SetLayoutHorizontal();
            descriptionSizeFitter.SetLayoutVertical();
            // Throws a NullReferenceException after the delay if SetPointerArea has never set
            // currentPointer.
            StartCoroutine(RealtimeInvoke(UpdateDescriptionPanelPosition, 0.1f));
        }

        public void ToggleSkipTutorialButton(bool status)
        {
            skipTutorialButton.gameObject.SetActive(status);
        }

        public void ToggleGameTutorialSkipButton(bool status)
        {
            gameTutorialSkipButton.gameObject.SetActive(status);
        }

        private void UpdateDescriptionPanelPosition()
        {
            descriptionPanel.position = currentPointer.PlaceForDescription.transform.position;

            // The panel is pushed toward the screen centre. For example, on 1920x1080 a panel at
            // (300, 800) gets down (800 > 540) and right (300 < 960).
            var verticalDirection = descriptionPanel.position.y > Screen.height / 2f ? Vector3.down : Vector3.up;
            var horizontalDirection = descriptionPanel.position.x > Screen.width / 2f ? Vector3.left : Vector3.right;

            // On a 1280x720 screen both ratios are about 0.667, which shrinks the offsets to
            // match.
            var horizontalRatio = Screen.width / StandartResolution.x;
            var verticalRatio = Screen.height / StandartResolution.y;

            // Shifts by half of each height so the panel edge meets the placeholder edge. With
            // heights 200 and 100 at ratio 1, the shift is 150.
            descriptionPanel.position += verticalDirection *
                (descriptionPanel.rect.height / 2 + currentPointer.PlaceForDescription.rect.height / 2) *
                verticalRatio;

            descriptionPanel.position += horizontalDirection *
                (descriptionPanel.rect.width / 2 + currentPointer.PlaceForDescription.rect.width / 2) *
                horizontalRatio;

            // The arrow goes on the opposite side of the panel on both axes, just outside its
            // corner toward the placeholder.
            descriptionArrow.position = descriptionPanel.position;
            descriptionArrow.position += -verticalDirection *
                (descriptionPanel.rect.height / 2 + descriptionArrow.rect.height / 2) *
                verticalRatio;

            descriptionArrow.position += -horizontalDirection *
                (descriptionPanel.rect.width / 2 + descriptionArrow.rect.width / 2) *
                horizontalRatio;

            // Turns the arrow's up axis toward the placeholder centre.
            descriptionArrow.up = (currentPointer.PlaceForDescription.transform.position -
                                   descriptionArrow.transform.position).normalized;
        }

        private void UpdatePointerPosition()
        {
            currentPointer.PointerImage.rectTransform
                .SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, lastTargetTransform.rect.width);
            currentPointer.PointerImage.rectTransform
                .SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, lastTargetTransform.rect.height);

            // The target position is taken into the target canvas's local space and assigned as-is
            // to the image's localPosition.
            var newPosition = lastTargetCanvas.transform.InverseTransformPoint(lastTargetTransform.position);

            currentPointer.PointerImage.transform.localPosition = newPosition;
        }

        public void SkipTutorialClick()
        {
            tutorialManager.SkipTutorial();
        }

        public void Open()
        {
            gameObject.SetActive(true);
        }

        public void Close()
        {
            // Unity's bool test on a destroyed GameObject is false, so a delayed Close does
            // nothing once the object is gone.
            if (gameObject)
            {
                gameObject.SetActive(false);
            }
        }

        public void OnFocus()
        {
        }

        public void OnFocusLost()
        {
        }

        public IUIController GetCurrentController()
        {
            return null;
        }

        public IUIController GetCurrrentController()
        {
            return null;
        }

        public GameObject GetGameObject()
        {
            return gameObject;
        }

        public ViewType GetViewType()
        {
            return ViewType.PopUp;
        }

        public bool IsOverlapFocus()
        {
            return true;
        }

        public void GameTutorialSkipClick()
        {
            tutorialManager.SkipGameTutorial();
        }

        private Pointer GetPointerByType(TutorialPointerType pointerType)
        {
            // A linear search; if several pointers share a type, the first one wins.
            for (int i = 0; i < pointers.Length; i++)
            {
                var pointer = pointers[i];

                if (pointer.PointerType == pointerType)
                {
                    return pointer;
                }
            }

            throw new System.Exception($"Not found tutorial pointer for type '{pointerType}'.");
        }

        private IEnumerator RealtimeInvoke(System.Action action, float time)
        {
            // Coroutines stop when the GameObject is deactivated, so a Close within these 0.1 s
            // cancels the pending update.
            yield return new WaitForSecondsRealtime(time);

            action.Invoke();
        }
    }
}
