/*
 * Shows the player's HP on a slider. The slider starts full from the HP read once dependencies are
 * resolved, then follows HP change events from the player manager.
 */
using UnityEngine;
using UnityEngine.UI;

using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;

namespace Brarorix.Top.Mission.Player
{
	[PostResolveDependency(typeof(IPlayerManager))]
	public class PlayerHPSliderDisplay : MonoBehaviour, IPostResolved, IBean
	{
		[SerializeField]
		private Slider slider;

		[Inject]
		private IPlayerManager playerManager;

		private float currentValue;
		private float currentMaxValue;
		public void PostResolved()
		{
			currentValue = currentMaxValue = playerManager.GetPlayerHP();
			slider.maxValue = currentMaxValue;
			slider.value = currentValue;
			playerManager.AddListener<PlayerHPChangeEvent>(OnHPChange, EventContextType.Scene);
		}

		private void OnHPChange(PlayerEventParametrs playerEvent)
		{
			var hpParam = playerEvent.HPParametrs;

			if (currentValue != hpParam.CurrentHP)
			{
				currentValue = hpParam.CurrentHP;
				slider.value = currentValue;
			}

			if (currentMaxValue != hpParam.MaxHP)
			{
				currentMaxValue = hpParam.MaxHP;
				slider.maxValue = currentMaxValue;
				// Setting maxValue clamps the slider value, so the current HP is written again
				// after the maximum changes, in case it was clamped earlier in this event.
				slider.value = currentValue;
			}
		}

	}

}
