/*
 * Contract for the options screen, implemented by OptionsUIView. It applies quality, language and
 * volumes, toggles sound, steps through control layouts, switches tabs and nudges sliders.
 */
using UnityEngine;
using UnityEngine.UI;

using Brarorix.Top.Common.PanelManager.UI;

namespace Brarorix.Top.Global.MenuUI.Options.OptionsUIPanel
{
	public interface IOptionsUIView : IView
    {
        void SetGraphicQuality();
        void SetLanguage();

		void SetSoundVolumeValue();

		void SetMusicVolumeValue();

		void SetRadioVolumeValue();

		void SetVoicesVolumeValue();

		void SetEffectsVolumeValue();

        void SetAutoUseConsumablesEnabled(Slider slider);
        
        void EnableSound();

		/// <summary>
		/// In the implementation, number is a step added to the current layout index, not an
		/// absolute index.
		/// </summary>
		void SetControlPanel(int number);

        void SetTankControlPanel(int number);

		void TankTabClicked();

		void CarTabClicked();

		void ControlTabs(GameObject tab);

		void IncreaseSliderValue(Slider slider);
		void DecreaseSliderValue(Slider slider);

        /// <summary>
        /// The implementation treats a value of 1 or more as on.
        /// </summary>
        void ToggleUseAutoAim(float value);
	}
}
