/*
 * Mirrors the player's stamina on a UI slider and flashes a warning image when stamina is low.
 * PostResolved seeds both the value and the maximum from the current stamina and then subscribes
 * to stamina events. OnStaminaChange updates the slider and switches the blinker on or off. Update
 * then keeps shifting the blinker's colour back and forth while it is active.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;
using UnityEngine;
using UnityEngine.UI;

namespace Brarorix.Top.Mission.Player
{
    [PostResolveDependency(typeof(IPlayerManager))]
    public class PlayerStaminaSliderDisplay : MonoBehaviour, IPostResolved, IBean
    {
        /// <summary>
        /// The low-stamina threshold as a fraction of the maximum. With a maximum of 100, the
        /// blinker comes on at 20 or below.
        /// </summary>
        private const float StaminaProcentForBlinker = 0.2f;
        /// <summary>
        /// Seconds between swaps of the colour target.
        /// </summary>
        private const int LerpPeriod = 1;
        [SerializeField]
        private Slider slider = null;
        [SerializeField]
        private Image blinker = null;    
        [SerializeField]
        private Color blinkerFirstColor = new Color();      
        [SerializeField]
        private Color blinkerSecondColor = new Color();
        [Inject]
        private IPlayerManager playerManager = null;
        
        private float currentValue, currentMaxValue;
        private bool isBlinkerActive = false;
        private float lerpTime;
        private bool firstColor;

        public void PostResolved()
        {
            // The maximum starts equal to the current stamina, because the manager is asked only
            // for one value here.
            currentValue = currentMaxValue = playerManager.GetPlayerStamina();
            slider.maxValue = currentMaxValue;
            slider.value = currentValue;
            playerManager.AddListener<PlayerStaminaChangeEvent>(OnStaminaChange, EventContextType.Scene);
        }

        private void OnStaminaChange(PlayerEventParametrs playerEvent) {
            var staminaEvent = playerEvent.StaminaParametrs;

            if (currentValue != staminaEvent.CurrentStamina) {
                currentValue = staminaEvent.CurrentStamina;
                slider.value = currentValue;
            }
            
            if (currentMaxValue != staminaEvent.CurrentMaxStamina)
            {
                currentMaxValue = staminaEvent.CurrentMaxStamina;
                slider.maxValue = currentMaxValue;
                // Written again because the Slider clamps its value to the range. A value of 80
                // set above while the old maximum was 50 was clamped to 50, and it needs to be
                // reapplied once the maximum is 100.
                slider.value = currentValue;
            }

            // Uses <=, so a maximum of 0 with 0 stamina also turns the blinker on.
            var blinkerStatus = currentValue <= currentMaxValue * StaminaProcentForBlinker;
            // Only a change between on and off resets the colour and timer. Repeated events in the
            // same state leave the flashing undisturbed.
            if (blinkerStatus != isBlinkerActive)
            {
                blinker.gameObject.SetActive(blinkerStatus);
                blinker.color = blinkerFirstColor;
                firstColor = true;
                lerpTime = 0f;
                isBlinkerActive = blinkerStatus;
            }

        }
        private void Update()
        {           
            if (!isBlinkerActive)
            {
                return;
            }
            // After a little more than one second the target colour flips and the timer restarts.
            lerpTime += Time.deltaTime;
            if(lerpTime > LerpPeriod) {
                firstColor = !firstColor;
                lerpTime = 0f;
            }

            // Moves from the current colour toward the target, and t grows toward 1 within each
            // period, so the colour eases in and settles on the target before the next swap.
            blinker.color = Color.Lerp(blinker.color, firstColor ? blinkerSecondColor : blinkerFirstColor, lerpTime / LerpPeriod);
        }
    }
}
