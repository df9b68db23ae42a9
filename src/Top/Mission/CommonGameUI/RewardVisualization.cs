/*
 * Flies a reward image from a source rect towards a target rect while shrinking it. The owner
 * calls ProceedUpdate once per frame until IsProceed turns false, and a sound plays at the end if
 * a sound manager and a non-empty sound key were given.
 */
using Brarorix.Top.Global.Sound;
using UnityEngine;
using UnityEngine.UI;

namespace Brarorix.Top.Mission.CommonGameUI
{
    public class RewardVisualization
    {
        private Image visualImage;
        private bool isProseed;
        private RectTransform fromTraget;
        private RectTransform toTraget;
        private AnimationCurve animCurve;
        private float time;
        private float curveTime;
        private ISoundManager soundManager;
        private string soundType;

        public RewardVisualization(Image image, AnimationCurve animationCurve, ISoundManager manager, string sound)
        {
            visualImage = image;
            animCurve = animationCurve;
            soundManager = manager;
            soundType = sound;
        }

        /// <summary>
        /// Leaves the sound manager and key null, so the end of the animation is silent.
        /// </summary>
        public RewardVisualization(Image image, AnimationCurve animationCurve)
        {
            visualImage = image;
            animCurve = animationCurve;
        }

        /// <summary>
        /// Copies position, size and scale from the source. The duration is the time of the curve's
        /// last key, so the curve needs at least one key.
        /// </summary>
        public void Start(Sprite sprite, RectTransform from, RectTransform to)
        {
            visualImage.sprite = sprite;
            isProseed = true;
            fromTraget = from;
            toTraget = to;

            visualImage.transform.position = fromTraget.position;
            visualImage.rectTransform.sizeDelta = fromTraget.sizeDelta;
            visualImage.rectTransform.localScale = fromTraget.localScale;

            time = 0.0f;
            curveTime = animCurve[animCurve.length - 1].time;
        }

        /// <summary>
        /// Lerps from the image's current position each frame, so the curve value is a fraction of
        /// the remaining distance and a value of 1 lands it on the target. Scale is 1 minus the
        /// curve value: 0.25 gives 0.75, and 1 shrinks it to nothing. Time advances after the end
        /// check, so the last update evaluates at or past curveTime.
        /// </summary>
        public void ProceedUpdate()
        {
            if (visualImage == null)
                return;

            if (!isProseed) return;

            visualImage.transform.position = Vector3.Lerp(visualImage.transform.position, toTraget.position,
                animCurve.Evaluate(time));

            visualImage.transform.localScale = Vector3.one * (1.0f - animCurve.Evaluate(time));

            if (time >= curveTime)
            {
                isProseed = false;
                PlaySound();
            }

            time += Time.deltaTime;
        }

        public bool IsProceed()
        {
            return isProseed;
        }

        public GameObject GetImageObject()
        {
            return visualImage.gameObject;
        }

        void PlaySound()
        {
            if (soundManager == null) return;

            if (string.IsNullOrEmpty(soundType)) return;

            soundManager.Play(soundType, 1.0f);
        }
    }
}
