/*
 * Plays the chosen sound through the sound manager from the global context whenever the Button on
 * the same GameObject is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brarorix.Top.Global.Sound
{
    [RequireComponent(typeof(Button))]
    public class ButtonClickSound : MonoBehaviour
    {
        /// <summary>
        /// The sound name passed unchanged to the sound manager's Play method.
        /// </summary>
        [SelectiveString("SoundTypes")] [SerializeField]
        private string sound;

        private ISoundManager soundManager;

        private void Start()
        {
            soundManager = Brarorix.Injectro.Core.GlobalContext.Instance.GetBean<ISoundManager>();
            GetComponent<Button>().onClick.AddListener(PlaySound);
        }

        private void PlaySound()
        {
            soundManager.Play(sound);
        }
    }
}
