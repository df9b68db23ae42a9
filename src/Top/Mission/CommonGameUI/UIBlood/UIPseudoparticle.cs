/*
 * One blood splash image that appears at a random spot and fades from white to clear over the time
 * given to Emit. It is busy while curFadeTime is above zero, and Update hides it once that runs
 * out.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Brarorix.Top.Mission.CommonGameUI.UIBlood
{
    [RequireComponent(typeof(Image))]
    public class UIPseudoparticle : MonoBehaviour
    {
        [SerializeField] private Image image;

        private float fadeTimeInternal;
        private float curFadeTime;

        public bool IsFree => curFadeTime <= 0.0f;

        public void Emit(float fadeTime)
        {
            SetRandomPosition();
            image.color = Color.white;
            fadeTimeInternal = fadeTime;
            curFadeTime = fadeTime;
            image.enabled = true;
        }

        public void Stop()
        {
            image.color = Color.clear;
            curFadeTime = 0.0f;
            image.enabled = false;
        }

        /// <summary>
        /// Puts both anchors on the same random normalized point of the parent and zeroes the
        /// offset, so the image sits exactly on that point.
        /// </summary>
        private void SetRandomPosition()
        {
            var randomPosition = new Vector2(UnityEngine.Random.Range(0.0f, 1.0f), UnityEngine.Random.Range(0.0f, 1.0f));
            image.rectTransform.anchorMax = randomPosition;
            image.rectTransform.anchorMin = randomPosition;
            image.rectTransform.anchoredPosition = Vector2.zero;
        }

        private void Update()
        {
            if (IsFree)
                return;

            // The lerp factor is the remaining share of the fade: with fadeTime 2, after 0.5 s it
            // is 0.75.
            curFadeTime -= Time.deltaTime;
            image.color = Color.Lerp(Color.clear, Color.white, curFadeTime / fadeTimeInternal);
            if (IsFree)
            {
                Stop();
            }
        }
    }
}
