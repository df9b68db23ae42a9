/*
 * Runs the options screen. Open loads every widget from current state: quality configs from the
 * quality manager, languages from localization, volumes and the sound switch from the sound
 * manager, and aim assist, camera sensitivity and control layouts from preferences and the vehicle
 * control manager. Open also builds one pagination dot per car layout, selects the first tab and
 * listens for quality changes. The public handlers push each change back into those managers or
 * into saved preferences. Close removes the listeners and returns the dots to the pool.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Common.Database;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.PanelManager.UI;
using Brarorix.Top.Mission.RoadMapMaker;
using Brarorix.Top.Global.MainUIPanel;
using Brarorix.Top.Global.Sound;
using Brarorix.Top.Global.Sound.Radio;
using Brarorix.Top.Global.Performance;
using Brarorix.Top.Global.Localization;
using static Brarorix.Top.Global.Performance.QualityManager;
using Brarorix.Top.Global.Preference;
using Brarorix.Top.Global.MenuUI.Options.Common;
using Brarorix.Top.Mission.VehicleControl;

namespace Brarorix.Top.Global.MenuUI.Options.OptionsUIPanel
{
    [Singleton]
    public class OptionsUIView : BaseView, IOptionsUIView
    {
        /// <summary>
        /// One step of the plus and minus buttons is 10% of the slider's maxValue, not of its
        /// range; for a 0.05..1 slider that is 0.1.
        /// </summary>
        private const float SliderChangeValue = 0.1f;
        /// <summary>
        /// Seconds of real time that the wait banner shows before the quality config is applied.
        /// </summary>
        private const float DelayApplyQualitySettings = 0.3f;

        [SerializeField] [Separator("Game parameters")]
        private Dropdown graphicQualityDropdown;
        [SerializeField]
        private Dropdown languageDropdown;
        [SerializeField]
        private Slider autoUseConsumables;
        [SerializeField]
        private GameObject applySettingsWaitBanner;

        [SerializeField] [Separator("Tabs parameters")]
        private GameObject[] tabs;
        [SerializeField]
        private Color tabTextColorEnabled;
        [SerializeField]
        private Color tabTextColorDisabled;
        [SerializeField]
        private Sprite tabSpriteEnabled;
        [SerializeField]
        private Sprite tabSpriteDisabled;

        [SerializeField] [Separator("Sound parameters")]
        private Slider soundVolume;
        [SerializeField]
        private Slider musicVolume;
        [SerializeField]
        private Slider radioVolume;
        [SerializeField]
        private Slider voicesVolume;
        [SerializeField]
        private Slider effectsVolume;
        /// <summary>
        /// Controls that are interactable only while sound is enabled.
        /// </summary>
        [SerializeField]
        private Selectable[] selectables;
        /// <summary>
        /// Objects shown only while sound is enabled.
        /// </summary>
        [SerializeField]
        private GameObject[] spitesFoeEnable;
        [SerializeField]
        private Image soundButtonImage;
        [SerializeField]
        private Sprite soundEnabledSprite;
        [SerializeField]
        private Sprite soundDisabledSprite;
        
        [SerializeField] [Separator("Controls parameters")]
        private Slider controlSensitivity;
        [SerializeField]
        private Slider cameraSensitivity;
        [SerializeField]
        private GameObject choosePrewControlPanelButton;
        [SerializeField]
        private GameObject chooseNextControlPanelButton;
        [SerializeField]
        private GameObject choosePrewTankControlPanelButton;
        [SerializeField]
        private GameObject chooseNextTankControlPanelButton;
        [SerializeField]
        private UIVehicleControl[] uiVehicleControls;
        [SerializeField]
        private UITankControl[] uiTankControls;
        /// <summary>
        /// Tank and car tab groups on the controls page; TankTabClicked and CarTabClicked enable
        /// the ones of a single type.
        /// </summary>
        [SerializeField]
        private VehicleControllTabInfo[] vehicleControllTabs;

        [SerializeField]
        private Slider aimAssistSlider;

        /// <summary>
        /// Holds one dot per entry of uiVehicleControls, at the same index. InitScrollField fills
        /// it on open and UpdateControlUIPanel reads it, so car layouts can only be stepped once it
        /// is filled.
        /// </summary>
        private readonly List<Image> allPoint = new List<Image>();
        [SerializeField] [Separator("ControlSlider parameters")]
        private GameObject pointPrefab;
        [SerializeField]
        private RectTransform contentPlace;
        [SerializeField]
        private Sprite pointSpriteEnabled;
        [SerializeField]
        private Sprite pointSpriteDisabled;

        [Inject] private IMainUIView mainUiView;
        [Inject] private ILocalizationManager localizationManager;
        [Inject] private IQualityManager qualityManager;
        [Inject] private ISoundManager soundManager;
        [Inject] private IPoolManager poolManager;
        [Inject] private IPreferenceManager preferenceManager;
        [Inject] private IVehicleGlobalControlManager vehicleGlobalControlManager;

        /// <summary>
        /// Copy of the sound manager's enable status, read on open and flipped by EnableSound.
        /// </summary>
        private bool soundEnabled;
        /// <summary>
        /// Indices into uiVehicleControls and uiTankControls of the layouts shown; both are reset
        /// to 0 on open.
        /// </summary>
        private int currentControlPanelNumber;
        private int currentTankControlPanelNumber;

        public enum ControllTabType
        {
            Tank = 0,
            Car = 100,
        }

        [System.Serializable]
        public class VehicleControllTabInfo
        {
            public GameObject Tab;
            public Sprite EnabledSprite;
            public Sprite DisabledSprite;
            public Image TabImage;
            public ControllTabType ControllTabType;
            /// <summary>
            /// Shows or hides the tab's content and swaps its button sprite to match.
            /// </summary>
            public void SetTabEnabled(bool isEnabled)
            {
                Tab.SetActive(isEnabled);
                TabImage.sprite = isEnabled ? EnabledSprite : DisabledSprite;
            }
        }

        public override void Open()
        {
            base.Open();
			Init();
        }

		public override void Close()
        {
            base.Close();
			DeInit();
        }

        public override IUIController GetCurrentController()
        {
            return null;
        }

        public override ViewType GetViewType()
        {
            return ViewType.Content;
        }

        public void SetGraphicQuality()
        {
            // The change is applied after a short delay by a coroutine, with the wait banner
            // showing until it is done.
            StartCoroutine(ApplyQualitySettings());
        }

		public void SetLanguage()
		{
			var languageIndex = languageDropdown.value;
			// The options list the available languages in order, so the index picks from that list.
			localizationManager.ChangeLanguage(localizationManager.GetAvaibleLanguages()[languageIndex]);
		}

        public void SetAutoUseConsumablesEnabled(Slider slider){
            // The slider works as a switch: 1 or more saves true under "AutoUseConsumables",
            // anything lower saves false.
            var isEnaled = slider.value >= 1;
            preferenceManager.SaveValue<bool>("AutoUseConsumables", isEnaled);
        }

		public void EnableSound()
		{
			// The flag flips first, so the UI and the sound manager both receive the new state.
			soundEnabled = !soundEnabled;
            ChangeUISoundEnabled();
			soundManager.SetEnableSoundsStatus(soundEnabled);
        }

		public void SetSoundVolumeValue()
		{
            // Each volume goes to the sound manager as the raw slider value, in whatever range the
            // slider has.
            soundManager.SetSoundVolume(soundVolume.value);
        }

		public void SetMusicVolumeValue()
		{
			soundManager.SetMusicVolume(musicVolume.value);
        }

        public void SetRadioVolumeValue()
        {
            soundManager.SetRadioVolume(radioVolume.value);
        }

        public void SetVoicesVolumeValue()
        {
            soundManager.SetVoicesVolume(voicesVolume.value);
        }

		public void SetEffectsVolumeValue()
		{
			soundManager.SetEffectVolume(effectsVolume.value);
		}

		public void SetCameraSensitivity()
		{
			// Saved as is; LoadControlSettings reads it back with a default of 1 into a 0.05..1
			// slider.
			preferenceManager.SaveValue("CameraSensitivity", cameraSensitivity.value);
		}

		public void SetControlSensitivity()
		{
		}

        public void SetControlPanel(int number)
        {
			// Example: if layout 1 is showing, number -1 moves to layout 0, and that layout's
			// control type is then passed to the vehicle control manager.
			UpdateControlUIPanel(number);
			vehicleGlobalControlManager.SetVehicleControlType(uiVehicleControls[currentControlPanelNumber].UiVehicleControlType);
        }

        public void SetTankControlPanel(int number)
        {
            UpdateTankControlUIPanel(number);
			// Saves true only when the selected tank layout is CameraDependent;
			// LoadControlSettings uses this flag to pick the layout again.
			preferenceManager.SaveValue("IsTankInputsAboutCameraKey", uiTankControls[currentTankControlPanelNumber].UiTankControlType == UITankControlType.CameraDependent);
		}

        public void TankTabClicked()
        {
            for (int i = 0; i < vehicleControllTabs.Length; i++){
                // Only tabs of the Tank type are enabled; all others are disabled.
                vehicleControllTabs[i].SetTabEnabled(vehicleControllTabs[i].ControllTabType == ControllTabType.Tank);
            }
        }
        public void CarTabClicked()
        {
            for (int i = 0; i < vehicleControllTabs.Length; i++){
                vehicleControllTabs[i].SetTabEnabled(vehicleControllTabs[i].ControllTabType == ControllTabType.Car);
            }
        }

        public void ControlTabs(GameObject tab)
        {
            for (int i = 0; i < tabs.Length; i++)
            {
                // A tab that isn't in the array leaves every tab disabled. Each tab needs an Image
                // and a Text child.
                if (tab == tabs[i])
                {
                    tabs[i].GetComponent<Image>().sprite = tabSpriteEnabled;
                    tabs[i].GetComponentInChildren<Text>().color = tabTextColorEnabled;
					// Moving the parent to the last sibling draws the selected tab over the
					// others, because later siblings render on top in Unity UI.
					tabs[i].transform.parent.SetAsLastSibling();
				}
                else
                {
                    tabs[i].GetComponent<Image>().sprite = tabSpriteDisabled;
                    tabs[i].GetComponentInChildren<Text>().color = tabTextColorDisabled;
                }
            }
        }

		public void IncreaseSliderValue(Slider slider)
        {
			// Example: with maxValue 1 and value 0.95, the sum 1.05 is clamped to 1.
			slider.value = Mathf.Clamp(slider.value + SliderChangeValue * slider.maxValue, slider.minValue, slider.maxValue);
		}

		public void DecreaseSliderValue(Slider slider)
        {
			// Example: with range 0.05..1 and value 0.1, the result 0 is clamped to 0.05.
			slider.value = Mathf.Clamp(slider.value - SliderChangeValue * slider.maxValue, slider.minValue, slider.maxValue);
		}

        public void ToggleUseAutoAim(float value){
            preferenceManager.SaveValue("UseAimAssist", value >= 1);
        }

        private IEnumerator ApplyQualitySettings()
		{
            applySettingsWaitBanner.SetActive(true);
			// The index is read before the wait, so the config applied is the one picked when the
			// change happened.
			var index = graphicQualityDropdown.value;
			// WaitForSecondsRealtime ignores Time.timeScale, so the delay also passes when
			// timeScale is 0.
			yield return new WaitForSecondsRealtime(DelayApplyQualitySettings);
            // The banner is hidden again only by OnQualityChangeHandler or by the next open.
            qualityManager.SetConfig(index);
            yield return null;
        }

		private void ChangeUISoundEnabled()
		{
			soundButtonImage.sprite = soundEnabled ? soundEnabledSprite : soundDisabledSprite;

			for (int i = 0; i < selectables.Length; i++)
            {
				selectables[i].interactable = soundEnabled;
			}

			for (int i = 0; i < spitesFoeEnable.Length; i++)
			{
				spitesFoeEnable[i].SetActive(soundEnabled);
			}
        }

        private void UpdateControlUIPanel(int number)
        {
            // The number is a relative step, clamped into 0..Length-1: with 3 layouts, index 2
            // plus 1 gives 3, which is clamped to 2. allPoint must already hold one dot per
            // layout.
            currentControlPanelNumber += number;
            currentControlPanelNumber = Mathf.Clamp(currentControlPanelNumber, 0, uiVehicleControls.Length - 1);
            for (int i = 0; i < uiVehicleControls.Length; i++)
            {
                uiVehicleControls[i].gameObject.SetActive(i == currentControlPanelNumber);
                allPoint[i].GetComponent<Image>().sprite = i == currentControlPanelNumber ? pointSpriteEnabled : pointSpriteDisabled;
            }
            // The previous button is hidden on the first layout and the next button on the last.
            choosePrewControlPanelButton.SetActive(currentControlPanelNumber != 0);
            chooseNextControlPanelButton.SetActive(!(currentControlPanelNumber == uiVehicleControls.Length - 1));
        }

		/// <summary>
		/// Same stepping as for the car panels. The dots in allPoint belong to the car layouts, so
		/// the tank layouts leave them as they are.
		/// </summary>
		private void UpdateTankControlUIPanel(int number)
		{
			currentTankControlPanelNumber += number;
			currentTankControlPanelNumber = Mathf.Clamp(currentTankControlPanelNumber, 0, uiTankControls.Length - 1);
			for (int i = 0; i < uiTankControls.Length; i++)
			{
				uiTankControls[i].gameObject.SetActive(i == currentTankControlPanelNumber);
			}
			choosePrewTankControlPanelButton.SetActive(currentTankControlPanelNumber != 0);
			chooseNextTankControlPanelButton.SetActive(!(currentTankControlPanelNumber == uiTankControls.Length - 1));
		}

		private void Init()
		{
            LoadQualitySettings();
			LoadLanguageSettings();
			LoadSoundsSettings();
			LoadControlSettings();
            LoadSoundEnableStatus();

            // The first tab is selected on every open, so tabs needs at least one entry.
            ControlTabs(tabs[0]);

			// The listener is added on each open and removed in DeInit, so handlers don't pile up
			// across opens.
			qualityManager.AddListener<QualityChangeEvent>(OnQualityChangeHandler, EventContextType.Scene);
        }

		private void OnQualityChangeHandler(QualityChangeEventParametrs obj){
            // The quality change has been applied, so the wait banner from ApplyQualitySettings is
            // hidden.
            applySettingsWaitBanner.SetActive(false);
		}

		private void LoadQualitySettings()
		{
            applySettingsWaitBanner.SetActive(false);

			// Options are rebuilt on every open, and config names are translated before display.
			graphicQualityDropdown.options.Clear();

			var configsName = qualityManager.GetAvailableConfigsName();
			for (int i = 0; i < configsName.Count; i++)
			{
				var translatedName = localizationManager.Translate(configsName[i]);
				graphicQualityDropdown.options.Add(new Dropdown.OptionData(translatedName));
			}

			// The value is set before the listener is added, so showing the current config does
			// not start SetGraphicQuality.
			graphicQualityDropdown.value = qualityManager.GetCurrentConfigIndex();
            // This listener is added on every open. DeInit removes it with RemoveAllListeners,
            // which leaves listeners set in the inspector in place.
            graphicQualityDropdown.onValueChanged.AddListener(arg0 => SetGraphicQuality());
        }

		private void LoadLanguageSettings()
		{
			languageDropdown.options.Clear();

			var languages = localizationManager.GetAvaibleLanguages();
			for (int i = 0; i < languages.Length; i++)
			{
				var name = localizationManager.GetLanguageName(languages[i]);
				languageDropdown.options.Add(new Dropdown.OptionData(name));
			}

			// The entries follow the order of GetAvaibleLanguages, so the current language's
			// position in that array is the index to show.
			languageDropdown.value = System.Array.IndexOf(languages, localizationManager.GetCurrentLanguageType());
		}

		private void LoadSoundsSettings()
		{
			soundVolume.value = soundManager.GetSoundVolume();
			musicVolume.value = soundManager.GetMusicVolume();
			radioVolume.value = soundManager.GetRadioVolume();
            voicesVolume.value = soundManager.GetVoicesVolume();
			effectsVolume.value = soundManager.GetEffectVolume();
		}

		private void LoadControlSettings()
		{
            // Aim assist defaults to on, and the slider shows it as 1 or 0.
            aimAssistSlider.value = preferenceManager.LoadValue("UseAimAssist", true) ? 1 : 0;
			// The range is set before the value because a Slider clamps its value to min and max;
			// a saved 0.03 would show as 0.05.
			cameraSensitivity.minValue = .05f;
			cameraSensitivity.maxValue = 1;
			cameraSensitivity.value = preferenceManager.LoadValue("CameraSensitivity", 1f);
			// Defaults to true, which selects the CameraDependent tank layout below.
			var isTankCameraControl = preferenceManager.LoadValue("IsTankInputsAboutCameraKey", true);

            InitScrollField();
            // Both indices start at 0, so stepping by the found position i lands on i. If no
            // layout matches, no step runs, no layout is activated here and every dot stays
            // disabled.
            currentControlPanelNumber = 0;
            currentTankControlPanelNumber = 0;
            var controlType = vehicleGlobalControlManager.GetCurrentControlType();
            for (int i = 0; i < uiVehicleControls.Length; i++)
            {
				if (uiVehicleControls[i].UiVehicleControlType == controlType)
                {
					// Only the UI is updated here; the type is already the manager's current one,
					// so it isn't sent back.
					UpdateControlUIPanel(i);
					break;
                }
            }
            for (int i = 0; i < uiTankControls.Length; i++)
            {
				if ((isTankCameraControl && uiTankControls[i].UiTankControlType == UITankControlType.CameraDependent) 
                    || (!isTankCameraControl && uiTankControls[i].UiTankControlType == UITankControlType.VehicleDependend))
                {
					UpdateTankControlUIPanel(i);
                    break;
				}
			}
        }

        private void LoadSoundEnableStatus(){
            soundEnabled = soundManager.GetEnableSoundStatus();
			ChangeUISoundEnabled();
        }
		private void InitScrollField()
		{
            // DeInit returns the dots to the pool but keeps the list, so the list is cleared here
            // before new dots are taken.
            allPoint.Clear();
			for (int i = 0; i < uiVehicleControls.Length; i++)
			{
				var go = poolManager.GetFromPool(pointPrefab);
				go.transform.SetParent(contentPlace);
				go.transform.localScale = Vector3.one;
                go.transform.localPosition = Vector3.zero;
				var image = go.GetComponent<Image>();
				// Every dot starts disabled; UpdateControlUIPanel later marks the current one.
				image.sprite = pointSpriteDisabled;
				allPoint.Add(image);
			}
		}

        private void DeInit(){
			// Undoes what Init set up: the quality listener, the dropdown listener and the pooled
			// dots.
			qualityManager.RemoveListener<QualityChangeEvent>(OnQualityChangeHandler, EventContextType.Scene);
            graphicQualityDropdown.onValueChanged.RemoveAllListeners();
			for (int i = 0; i < allPoint.Count; i++)
			{
				poolManager.ReturnToPool(allPoint[i]);
			}
		}
    }
}
