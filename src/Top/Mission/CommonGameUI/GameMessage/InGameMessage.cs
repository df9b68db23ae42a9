/*
 * Animates one floating message. Setup resets both timers so a pooled instance starts over, and
 * the owner then calls UpdateProcess each frame with the frame time. CurrentAnimationProgress
 * stops at 1 and drives the fade and rise curves, while CurrentLifeTime keeps growing and is what
 * the owner compares against its lifetime to remove the message.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brarorix.Top.Mission.CommonGameUI.GameMessage
{
    public class InGameMessage : MonoBehaviour
    {
        [SerializeField] private AnimationCurve yOffsetByTime = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);
        [SerializeField] private float yOffsetScale = 300.0f;
        [SerializeField] private AnimationCurve alphaByTime = AnimationCurve.Linear(0.0f, 1.0f, 1.0f, 0.0f);
        [SerializeField] private RectTransform messageBody;
        [SerializeField] private Text messageText;
        [SerializeField] private Image messageIcon;
        [SerializeField] private CanvasGroup messageCanvas;

        public RectTransform messageRoot;

        public float CurrentAnimationProgress { get; private set; }
        public float CurrentLifeTime { get; set; }

        /// <summary>
        /// With an icon the text is right-aligned beside it; without one the icon is hidden and the
        /// text centered. Animate runs at once so the message already holds its starting pose when
        /// it is first shown.
        /// </summary>
        public void Setup(string msg, Color colorMsg, Sprite icon)
        {
            CurrentAnimationProgress = 0.0f;
            CurrentLifeTime = 0.0f;
            if (icon != null)
            {
                messageIcon.sprite = icon;
                messageIcon.gameObject.SetActive(true);
                messageText.alignment = TextAnchor.MiddleRight;
            }
            else
            {
                messageIcon.gameObject.SetActive(false);
                messageText.alignment = TextAnchor.MiddleCenter;
            }

            messageText.text = msg;
            messageText.color = colorMsg;
            Animate();
        }

        /// <summary>
        /// Progress is counted in seconds and clamped, so the curves play over the first second
        /// only: after 1.5 s progress is 1 and lifetime is 1.5.
        /// </summary>
        public void UpdateProcess(float delta)
        {
            CurrentAnimationProgress += delta;
            CurrentAnimationProgress = Mathf.Clamp01(CurrentAnimationProgress);
            CurrentLifeTime += delta;
            Animate();
        }

        private void Animate()
        {
            messageCanvas.alpha = alphaByTime.Evaluate(CurrentAnimationProgress);
            // Vertical offset is the curve value times yOffsetScale. With the defaults that is 1
            // × 300, 300 units at the end.
            messageBody.anchoredPosition = Vector2.up * yOffsetByTime.Evaluate(CurrentAnimationProgress) *
                                           yOffsetScale;
        }
    }
}
