/*
 * A full-screen loading panel with a progress bar, a percent label and a random localized hint.
 * Open resets the progress and shows the panel. Update then moves the shown percentage toward 99
 * while the panel is open. Close jumps to 100, hides the hint panels and deactivates the object a
 * moment later.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager.UI;
using Brarorix.Top.Global.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Brarorix.Top.Global.Loading
{
    [Singleton]
    [PostResolveDependency(new System.Type[0])]
    public class LoadingView : MonoBehaviour, ILoadingView
    {
        private const string PercentagePostfix = "%";
        
        /// <summary>
        /// The progress timer reaches this many seconds when the lerp factor hits 1 and the display
        /// reaches 99.
        /// </summary>
        private const float ProgressTime = 30f;

        [SerializeField]
        private Slider loadingSlder;
        
        [SerializeField]
        private Text loadingPercentText;
        
        [SerializeField]
        private Text hintText;
        
        [SerializeField]
        private GameObject[] hintPanels;
        
        [Inject]
        private ILocalizationManager localizationManager;

        private readonly string[] hintKeys =
        {
            "Hint1",
            "Hint2",
            "Hint3"
        };
        
        private bool isOpened;
        
        private int displayedValue;

        private float progressTimer;
        
        public void PostResolved()
        {
            // Invoke with a zero delay runs Deactivate on a later frame rather than during
            // resolution.
            Invoke(nameof(Deactivate), 0f);
        }

        public void Open()
        {
            if (!isOpened)
            {
                // Progress restarts at 2 on each fresh open; calling Open while already open keeps
                // the current progress and hint.
                displayedValue = 2;
                progressTimer = 0f;
                SetLoadingPercent(displayedValue);
                ShowRandomHint();
                gameObject.SetActive(true);
            }

            isOpened = true;
        }

        public void Close()
        {
            isOpened = false;
            // Close shows 100 at once, whatever the current value.
            SetLoadingPercent(100f);
            // Deactivate runs 0.1 seconds later, so the full bar is visible briefly. If Open runs
            // within that window, the pending Deactivate still hides the panel.
            Invoke(nameof(Deactivate), 0.1f);

            // Hides every hint panel because ShowRandomHint turns on one at a time and doesn't
            // turn others off.
            foreach (var panel in hintPanels)
            {
                panel.SetActive(false);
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

        public GameObject GetGameObject()
        {
            return gameObject;
        }

        public ViewType GetViewType()
        {
            return ViewType.Content;
        }

        public bool IsOverlapFocus()
        {
            return true;
        }

        private void Update()
        {
            if (isOpened == false)
            {
                return;
            }

            // The lerp starts from the last displayed value, so progress compounds. At 15 s the
            // factor is 0.5 and 2 becomes (int)50.5 = 50; at the same factor the next frame gives
            // (int)74.5 = 74. Truncation holds the value at 98 until the factor reaches 1 at 30 s,
            // when it becomes 99.
            var lerpFactor = progressTimer / ProgressTime;
            displayedValue = (int) Mathf.Lerp(displayedValue, 99, lerpFactor);
            SetLoadingPercent(displayedValue);
            progressTimer += Time.deltaTime;
        }

        private void Deactivate()
        {
            gameObject.SetActive(false);
        }

        private void SetLoadingPercent(float percent)
        {
            loadingSlder.value = percent;
            loadingPercentText.text = percent + PercentagePostfix;
        }

        private void ShowRandomHint()
        {
            // Random.Range with int bounds excludes the upper bound, so the index runs from 0 to
            // hintKeys.Length - 1.
            var randomHintIndex = Random.Range(0, hintKeys.Length);
            var randomHintKey = hintKeys[randomHintIndex];
            hintText.text = localizationManager.Translate(randomHintKey);

            var randomHintShowPanelIndex = Random.Range(0, hintPanels.Length);
            // Turns on one randomly chosen hint panel; hintPanels must not be empty or this index
            // throws.
            hintPanels[randomHintShowPanelIndex].SetActive(true);
        }
    }
}
