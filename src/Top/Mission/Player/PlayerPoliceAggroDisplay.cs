/*
 * Shows the police star level as a row of icons and makes the lit icons blink while the player is
 * out of the police search radius. After injection, PostResolved hides every icon and subscribes
 * to two scene-scoped police events. Star changes relight the icons, and search-radius events
 * toggle each active icon's animator bool.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Mission.Police;
using System;
using UnityEngine;

namespace Brarorix.Top.Mission.Player
{
    /// <summary>
    /// The attribute names IPoliceManager for the injection framework together with PostResolved,
    /// which uses that manager to subscribe.
    /// </summary>
    [PostResolveDependency(typeof(IPoliceManager))]
    public class PlayerPoliceAggroDisplay : MonoBehaviour, IPostResolved, IBean
    {
        [SerializeField]
        private PoliceAggroContainer[] policeAggroObjects = null;
        private const string BlinkAnimationStateName = "Blink";
        /// <summary>
        /// Stays -1 until PostResolved hashes the "Blink" state name.
        /// </summary>
        private int blinkAnimationStateHash = -1;
        [Inject]
        private IPoliceManager policeManager = null;

        private int currentValue;

        public void PostResolved()
        {
            // Starts with zero stars, so every icon is hidden until the first star event.
            currentValue = 0;
            SetAggroCount(currentValue);
            policeManager.AddListener<PoliceStarsChangeEvent>(OnPoliceEvent, EventContextType.Scene);
            policeManager.AddListener<PolicePlayerInSearchRadiusEvent>(Blink, EventContextType.Scene);
            blinkAnimationStateHash = Animator.StringToHash(BlinkAnimationStateName);
        }

        private void Blink(PoliceEventParametrs policeEvent)
        {
            for (int i = 0; i < policeAggroObjects.Length; i++)
            {
                var currentPoliceIcon = policeAggroObjects[i];
                if (currentPoliceIcon.policeAggroIcon.activeInHierarchy && currentPoliceIcon.PoliceAggroAnimator != null)
                {
                    // Blinking is on when the player is outside the search radius. Hidden icons
                    // and icons with no animator are skipped.
                    currentPoliceIcon.PoliceAggroAnimator.SetBool(blinkAnimationStateHash, !policeEvent.PlayerInSearchRadius);
                }
            }
        }

        private void OnPoliceEvent(PoliceEventParametrs policeEvent)
        {
            
            currentValue = policeEvent.CurrentStars;
            SetAggroCount(currentValue);
        }

        /// <summary>
        /// Lights the icons whose index is below count. With five icons and count 2, icons 0 and 1
        /// are shown and 2–4 are hidden. A count of zero or less hides all of them, and a count
        /// above the array length shows all of them.
        /// </summary>
        private void SetAggroCount(int count)
        {
            for (int i = 0; i < policeAggroObjects.Length; i++)
            {
                policeAggroObjects[i].policeAggroIcon.SetActive(i < count);
            }
        }
    }
    /// <summary>
    /// Pairs one icon object with an optional animator that drives its blink.
    /// </summary>
    [Serializable]
    public class PoliceAggroContainer
    {
        public GameObject policeAggroIcon;
        public Animator PoliceAggroAnimator;
    }
}
