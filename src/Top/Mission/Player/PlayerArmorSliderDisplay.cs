/*
 * Shows the player's armor on a UI slider: PostResolved sets the maximum and current value from
 * the player manager and subscribes to scene-scoped armor change events. After that, each event
 * moves the slider only when the reported armor differs from the cached value.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;
using UnityEngine;
using UnityEngine.UI;

namespace Brarorix.Top.Mission.Player
{
    /// <summary>
    /// Slider that shows player armor level 
    /// </summary>
    public class PlayerArmorSliderDisplay : MonoBehaviour, IPostResolved
    {
        [SerializeField] private Slider slider;

        [Inject] private IPlayerManager playerManager;
        
        private float currentValue;
        
        public void PostResolved()
        {
            currentValue = playerManager.GetPlayerArmor();
            // The maximum is read only here; later events update just the value.
            slider.maxValue = playerManager.GetPlayerMaxArmor();
            slider.value = currentValue;
            playerManager.AddListener<PlayerArmorChangeEvent>(OnArmorChange, EventContextType.Scene);
        }

        private void OnArmorChange(PlayerEventParametrs playerEvent)
        {
            if (currentValue != playerEvent.ArmorParametrs.CurrentArmor)
            {
                currentValue = playerEvent.ArmorParametrs.CurrentArmor;
                slider.value = currentValue;
            }
        }
    }
}
