using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Global;
using Brarorix.Top.Mission.Player.ExpManager;
using UnityEngine;
using UnityEngine.UI;

namespace Brarorix.Top.Mission.Player
{
    /// <summary>
    /// Experience bar that displays the current level of the player and his progress to the next
    /// </summary>
    [PostResolveDependency(typeof(IExpManager))]
    public class PlayerExperienceSliderDisplay : MonoBehaviour, IPostResolved
    {
        [SerializeField] private Slider slider;

        [Inject] private IExpManager expManager;
        
        public void PostResolved()
        {
            expManager.AddListener<PlayerAddExpEvent>(OnAddExperience, EventContextType.Scene);
            // A default argument is enough because the handler reads progress from the manager and
            // never uses the event data.
            OnAddExperience(default(PlayerEventParametrs));
        }

        private void OnAddExperience(PlayerEventParametrs addExpEvent)
        {
            slider.value = expManager.GetLevelProgress();
        }
    }
}
