/*
 * Plays a chosen sound through the global sound manager each time the Slider on the same
 * GameObject changes value. The listener is added in OnEnable and removed in OnDisable, so a
 * disabled component stays silent.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Brarorix.Injectro.Core;

namespace Brarorix.Top.Global.Sound
{
    [RequireComponent(typeof(Slider))]
    public class OnSliderValueChangeSound : MonoBehaviour
    {
        [SelectiveString("SoundTypes")]
        public string Sound;
        
        private ISoundManager soundManager;
        private Slider slider;
        
        private void Start()
        {
            soundManager = GlobalContext.Instance.GetBean<ISoundManager>();
        }

        private void OnEnable()
        {
            slider = GetComponent<Slider>();
            slider.onValueChanged.AddListener(onValueChange);
        }

        private void OnDisable()
        {
            slider.onValueChanged.RemoveListener(onValueChange);
        }

        private void onValueChange(float value)
        {
            // OnEnable runs before Start, so a value change in between finds no manager yet and is
            // skipped rather than throwing.
            if (soundManager == null)
                return;
            soundManager.Play(Sound);
        }
    }
}
