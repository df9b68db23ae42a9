// Stand-in of the engine's player: the Global scene asset, built in code. The GlobalContext comes
// first; each Global and Common manager sits on a scanned [Singleton] root; the GlobalCanvas root
// holds the menu screens and their controllers. Roots survive every later load.
using System;
using System.Linq;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Database;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.Input;
using Brarorix.Top.Common.Input.AdditionalComponents;
using Brarorix.Top.Common.Map;
using Brarorix.Top.Common.ModelPreview;
using Brarorix.Top.Common.PanelManager;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Common.PrivacyPolicy;
using Brarorix.Top.Common.UICamera;
using Brarorix.Top.Common.YesNo;
using Brarorix.Top.Global.Ads;
using Brarorix.Top.Global.Analytics;
using Brarorix.Top.Global.CanvasManager;
using Brarorix.Top.Global.ExternalThreadExecuter;
using Brarorix.Top.Global.GameMode;
using Brarorix.Top.Global.IAP;
using Brarorix.Top.Global.JSON;
using Brarorix.Top.Global.Light;
using Brarorix.Top.Global.Loading;
using Brarorix.Top.Global.LoadScene;
using Brarorix.Top.Global.Localization;
using Brarorix.Top.Global.MainThread;
using Brarorix.Top.Global.MainUIPanel;
using Brarorix.Top.Global.Map;
using Brarorix.Top.Global.MenuUI.InfoUIPanel;
using Brarorix.Top.Global.MenuUI.Options.Common;
using Brarorix.Top.Global.MenuUI.Options.OptionsUIPanel;
using Brarorix.Top.Global.MenuUIToolbar;
using Brarorix.Top.Global.NetworkResources;
using Brarorix.Top.Global.Performance;
using Brarorix.Top.Global.Preference;
using Brarorix.Top.Global.RemoteConfig;
using Brarorix.Top.Global.Shop;
using Brarorix.Top.Global.ShopUIPanel;
using Brarorix.Top.Global.SlotsManager;
using Brarorix.Top.Global.Sound;
using Brarorix.Top.Global.Sound.Radio;
using Brarorix.Top.Global.Stats;
using Brarorix.Top.Global.Storage;
using Brarorix.Top.Global.TimeManager;
using Brarorix.Top.Global.TimeScale;
using Brarorix.Top.Global.TimeTracking;
using Brarorix.Top.Global.VFX;
using Brarorix.Top.Mission.DailyTasksUIPanel;
using Brarorix.Top.Mission.SkillUIPanel;
using Brarorix.Top.Mission.Tutorial;
using Brarorix.Top.Mission.VehicleControl;
using Brarorix.Top.UI.IAP;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using static Player.SceneParts;

namespace Player
{
    /// <summary>
    /// Builds the scene in one pass. It creates the GlobalContext object first, then one object per
    /// manager, each named after its type by Manager, and passes values from GameData and QuestData
    /// to named fields through Set. BuildCanvas comes last: it adds the loading view, toolbar and
    /// menu screens, and hands the options screen, the map screen and the ad item to their own
    /// builders. Button, slider, dropdown and trigger handlers are joined through UnityEventTools
    /// as persistent listeners, which are kept with the objects' serialized events instead of being
    /// added by code at run time.
    /// </summary>
    public static class GlobalScene
    {
        public static void Build()
        {
            Add<GlobalContext>("GlobalContext");

            Manager<PreferenceManager>();
            Manager<SerializationKeyBuilder>();
            Manager<JSONSerializer>();
            Manager<MainThreadExecutor>();
            Manager<ExternalThreadExecuter>();
            Set(Manager<LoadSceneManager>(), "scenesDatabase", GameData.Scenes);
            Set(Manager<GameModeManager>(), "scenesDatabase", GameData.Scenes);
            Manager<LocalizationManager>();
            Manager<TimeManager>();
            Manager<TimeScaleManager>();
            var lights = Manager<LightManager>();
            Set(Manager<QualityManager>(), "configs", GameData.QualityConfigs());
            Manager<RemoteConfigManager>();
            var analytics = Manager<AnalyticsManager>();
            Set(analytics, "analyticsEvents", GameData.AnalyticsEvents());
            Fill(analytics.gameObject.AddComponent<DummyAnalyticsAdapter>());
            Fill(analytics.gameObject.AddComponent<FirebaseAnalyticsAdapter>());
            Manager<GameplayTrackingManager>();
            Manager<AdsManager>();
            Set(Manager<IAPManager>(), "iapDatabase", GameData.IAPs());
            GameData.Bundles(Manager<NetworkResourcesManager>());
            GameData.FillDatabases(Manager<DatabaseManager>());
            Set(Manager<StorageManager>(), "defaultEquips", GameData.DefaultEquips());
            Manager<SlotsManager>();
            Manager<StatsManager>();
            Manager<PanelManager>();
            Manager<PoolManager>();
            Set(Manager<SoundManager>(), "sounds", GameData.Sounds());
            Manager<RadioManager>().gameObject.AddComponent<AudioSource>();
            Set(Manager<VFXManager>(), "effects", GameData.Effects());
            Manager<InputManager>();
            var preview = Manager<ModelPreviewManager>();
            var container = Prefab("PreviewContainer");
            Object("VerticalPivot", Object("HorizontalPivot", container.transform).transform);
            Set(preview, "containerPrefab", container.transform);
            // A released model's turn slows to a stop; the reset and idle curves are slerp fractions.
            preview.HorizontalSpeedCurve = AnimationCurve.Linear(0f, 1f, 1f, 0f);
            preview.VerticalSpeedCurve = AnimationCurve.Linear(0f, 1f, 1f, 0f);
            preview.ResetSpeedCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            preview.IdleSpeedCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            // The menu canvas lies 100 units in front of the UI camera (the canvas plane distance).
            ((Camera)Get(Manager<UICameraManager>(), "uiCamera")).transform.position = new Vector3(0f, 0f, -100f);
            var map = Set(Manager<MapManager>(), "mapSpritesPack", GameData.MapSpritePacks());
            foreach (var field in new[] { "mapIconPrefab", "mapCirclePrefab" })
            {
                var icon = (MapIcon)Get(map, field);
                // The sprite lies flat on the map, under the map's camera looking down.
                icon.SpriteRenderer = Add<SpriteRenderer>("Sprite", icon.transform);
                icon.SpriteRenderer.transform.localEulerAngles = new Vector3(90f, 0f, 0f);
                Set(icon, "parametrs", new[] { Nested<MapIcon>("IconStateParametrs", ("State", MapIconState.Flat), ("LocalEulerAngels", new Vector3(90f, 0f, 0f))) });
            }
            // The map's own camera, orthographic, draws into the texture the map canvases show.
            Set(map, "renderTexture", Blank<RenderTexture>("MapRenderTexture"));
            var mapCamera = (Camera)Get(map, "mapCameraPrefab");
            mapCamera.gameObject.SetActive(true);
            mapCamera.orthographic = true;
            mapCamera.targetTexture = (RenderTexture)Get(map, "renderTexture");
            // The vehicles' wheels and their roll-over check take the ground.
            var vehicleControl = Manager<VehicleGlobalControlManager>();
            vehicleControl.wheelCastMask = LayerMask.GetMask("Default");
            vehicleControl.groundMask = LayerMask.GetMask("Default");
            Set(Manager<TutorialManager>(), "scenarios", QuestData.TutorialScenarios());
            var tutorialView = Manager<TutorialView>();
            // A pointer's panel, hidden until its step shows it, holds its image and the place for the description.
            Set(tutorialView, "pointers", ((TutorialPointerType[])Enum.GetValues(typeof(TutorialPointerType))).Select(type =>
            {
                var panel = Object(type + "Pointer", tutorialView.transform).AddComponent<RectTransform>();
                panel.gameObject.SetActive(false);
                return Nested<TutorialView>("Pointer", ("PointerType", type), ("PointerPanel", panel),
                    ("PointerImage", Object("PointerImage", panel, typeof(RectTransform), typeof(UnityEngine.UI.Image)).GetComponent<UnityEngine.UI.Image>()),
                    ("PlaceForDescription", Object("DescriptionPlace", panel).AddComponent<RectTransform>()));
            }).ToArray());
            UnityEventTools.AddVoidPersistentListener(((UnityEngine.UI.Button)Get(tutorialView, "skipTutorialButton")).onClick, tutorialView.SkipTutorialClick);
            UnityEventTools.AddVoidPersistentListener(((UnityEngine.UI.Button)Get(tutorialView, "gameTutorialSkipButton")).onClick, tutorialView.GameTutorialSkipClick);
            Set(Set(Add<LightInstance>("MenuLight", lights.transform), "lightType", LightType.Menu), "contextType", EventContextType.Global);

            BuildCanvas();
        }

        /// <summary>The options screen: two car and two tank control layouts, a tab for each kind; each
        /// control joined to its handler, with +/- buttons beside each slider.</summary>
        private static void BuildOptions(OptionsUIView options)
        {
            var place = options.transform;
            Set(options, "selectables", new[] { "soundVolume", "musicVolume", "radioVolume", "voicesVolume", "effectsVolume" }
                .Select(slider => (UnityEngine.UI.Selectable)Get(options, slider)).ToArray());
            // The saved default, so that the range set on open does not clamp the value and save it.
            ((UnityEngine.UI.Slider)Get(options, "cameraSensitivity")).value = 1f;
            foreach (var (name, handler) in new (string, UnityAction)[] { ("soundVolume", options.SetSoundVolumeValue), ("musicVolume", options.SetMusicVolumeValue),
                ("radioVolume", options.SetRadioVolumeValue), ("voicesVolume", options.SetVoicesVolumeValue), ("effectsVolume", options.SetEffectsVolumeValue),
                ("cameraSensitivity", options.SetCameraSensitivity), ("controlSensitivity", options.SetControlSensitivity) })
            {
                var slider = (UnityEngine.UI.Slider)Get(options, name);
                UnityEventTools.AddVoidPersistentListener(slider.onValueChanged, handler);
                UnityEventTools.AddObjectPersistentListener(Button("Increase", slider.transform).onClick, options.IncreaseSliderValue, slider);
                UnityEventTools.AddObjectPersistentListener(Button("Decrease", slider.transform).onClick, options.DecreaseSliderValue, slider);
            }
            var autoUse = (UnityEngine.UI.Slider)Get(options, "autoUseConsumables");
            UnityEventTools.AddObjectPersistentListener(autoUse.onValueChanged, options.SetAutoUseConsumablesEnabled, autoUse);
            UnityEventTools.AddPersistentListener(((UnityEngine.UI.Slider)Get(options, "aimAssistSlider")).onValueChanged, options.ToggleUseAutoAim);
            UnityEventTools.AddVoidPersistentListener(((UnityEngine.UI.Dropdown)Get(options, "languageDropdown")).onValueChanged, options.SetLanguage);
            Buttons(options, "EnableSound", "CarTabClicked", "TankTabClicked");
            Set(options, "pointPrefab", Prefab("Point", typeof(UnityEngine.UI.Image)));
            Set(options, "tabs", new[] { "Game", "Sound", "Controls" }.Select(name =>
            {
                var tab = Object(name + "Tab", Object(name + "Page", place).transform, typeof(UnityEngine.UI.Image));
                Object("Label", tab.transform, typeof(UnityEngine.UI.Text));
                UnityEventTools.AddObjectPersistentListener(Button(tab).onClick, options.ControlTabs, tab);
                return tab;
            }).ToArray());
            // The pagers' arrows step one layout back or on.
            foreach (var (arrow, handler, step) in new (string, UnityAction<int>, int)[] {
                ("choosePrewControlPanelButton", options.SetControlPanel, -1), ("chooseNextControlPanelButton", options.SetControlPanel, 1),
                ("choosePrewTankControlPanelButton", options.SetTankControlPanel, -1), ("chooseNextTankControlPanelButton", options.SetTankControlPanel, 1) })
            {
                UnityEventTools.AddIntPersistentListener(Button((GameObject)Get(options, arrow)).onClick, handler, step);
            }
            Set(options, "uiVehicleControls", new[] { UIVehicleControlType.Joystick, UIVehicleControlType.Buttons }
                .Select(type => Set(Add<UIVehicleControl>("Car" + type, place), "uiVehicleControlType", type)).ToArray());
            Set(options, "uiTankControls", new[] { UITankControlType.CameraDependent, UITankControlType.VehicleDependend }
                .Select(type => Set(Add<UITankControl>("Tank" + type, place), "uiTankControlType", type)).ToArray());
            Set(options, "vehicleControllTabs", new[] { OptionsUIView.ControllTabType.Car, OptionsUIView.ControllTabType.Tank }
                .Select(type => new OptionsUIView.VehicleControllTabInfo
                {
                    ControllTabType = type, Tab = Object(type + "Tab", place), TabImage = Add<UnityEngine.UI.Image>(type + "TabImage", place)
                }).ToArray());
        }

        /// <summary>The world map screen: its map canvas, a sort button for each kind of mark, a tap on the
        /// map and the info panels' buttons.</summary>
        private static void BuildMap(MapView map)
        {
            Trigger(((RectTransform)Get(map, "mapRectTransform")).gameObject, (EventTriggerType.PointerClick, map.OnMapPointerClick));
            Buttons(map, "PlayButtonClick", "CloseInfoPanelButtonClick", "StartMissionButonClick", "BuyPropertyButtonClick", "WatchAdsButtonClick");
            UnityEventTools.AddVoidPersistentListener(((UnityEngine.UI.Button)Get(Get(map, "propertyCollectMapInfoPanel"), "collectButton")).onClick, map.CollectPropertyButtonClick);
            var canvas = Set(Add<MapCanvas>("MapCanvas", map.transform), "mapRange", 100f);
            Set(Set(canvas, "canScroll", true), "canZoom", true);
            Set(map, "sortButtons", ((IconSortButtonType[])Enum.GetValues(typeof(IconSortButtonType))).Select(type => Nested<MapView>("SortButton",
                ("Button", Object(type + "Sort", map.transform, typeof(UnityEngine.UI.Image), typeof(UnityEngine.UI.Button)).GetComponent<UnityEngine.UI.Button>()),
                ("Type", type))).ToArray());
        }

        /// <summary>The IAP screen's "watch an ad" item: its button, icons, amount, sand watch and lines.</summary>
        private static void BuildAdsItem(IAPView view)
        {
            var item = Object("AdsItem", view.transform);
            var button = Object("AdsButton", item.transform, typeof(UnityEngine.UI.Image), typeof(UnityEngine.UI.Button));
            Set(view, "adsViewItem", Nested<IAPView>("AdsViewItem", ("ItemObject", item),
                ("IconImage", Add<UnityEngine.UI.Image>("Icon", item.transform)), ("CurrencyImage", Add<UnityEngine.UI.Image>("Currency", item.transform)),
                ("CurrencyText", Add<UnityEngine.UI.Text>("Amount", item.transform)), ("Button", button.GetComponent<UnityEngine.UI.Button>()),
                ("SandWatch", Object("SandWatch", item.transform)), ("LinesAnimation", Object("LinesAnimation", item.transform))));
            UnityEventTools.AddVoidPersistentListener(button.GetComponent<UnityEngine.UI.Button>().onClick, view.ADSItemClick);
        }

        private static T Manager<T>() where T : Component
        {
            return Add<T>(typeof(T).Name);
        }

        /// <summary>The menu canvas: its screens are active children, hidden by their views at start.</summary>
        private static void BuildCanvas()
        {
            var canvas = Object("GlobalCanvas", null, typeof(Canvas), typeof(CanvasManager), typeof(GlobalCanvas)).transform;
            var loading = Add<LoadingView>("LoadingView");
            ((UnityEngine.UI.Slider)Get(loading, "loadingSlder")).maxValue = 100f;
            Set(loading, "hintPanels", new[] { Object("HintPanel", loading.transform) });

            var toolbar = Add<MenuToolbarView>("MenuToolbarView", canvas);
            Buttons(toolbar, "PlayButtonClick", "GoToMenuButtonClick", "AddMoneyButtonClick", "AddGemsButtonClick", "WatchAdsButtonClick");
            foreach (var currency in new[] { "Currency/Money", "Currency/Gems" })
            {
                var display = Add<AmountDisplay>(currency, toolbar.transform);
                Set(display, "isGlobalContext", true);
                Set(display, "type", currency);
            }

            var main = Object("MainUIView", canvas, typeof(MainUIView), typeof(MainUIController));
            Set(main.GetComponent<MainUIController>(), "availableAnimations", new[] { "General", "Pistols" });
            Buttons(main.GetComponent<MainUIView>(), "ContinueGameButtonClick", "ShopButtonClick", "SkillsButtonClick", "DailyTasksButtonClick",
                "SettingsButtonClick", "InfoButtonClick", "ExitButtonClick");
            Set(main.GetComponent<MainUIView>(), "mannequinPrefab", GameData.Mannequin());
            UnityEventTools.AddVoidPersistentListener(((UnityEngine.UI.Button)Get(main.GetComponent<MainUIView>(), "mapButton")).onClick, main.GetComponent<MainUIView>().MapButtonClick);
            // A drag over the player place turns the preview; pressing it holds the preview still.
            var touchPad = Object("TouchPad", (Transform)Get(main.GetComponent<MainUIView>(), "playerPlace"), typeof(InputTouchPad)).GetComponent<InputTouchPad>();
            Set(touchPad, "downAndUpInputType", InputType.TouchPadPress);
            touchPad.HorizontalType = InputType.Horizontal;
            touchPad.VecrticalType = InputType.Vertical;
            touchPad.Sensitivity = 100f;
            Set(Add<LocalizedText>("PlayLabel", toolbar.transform).gameObject.AddComponent<UnityEngine.UI.Text>(), "m_Text", "Menu/Play");
            var shop = Object("ShopView", canvas, typeof(ShopView), typeof(ShopUIController));
            Set(shop.GetComponent<ShopView>(), "playerMannequin", GameData.Mannequin());
            foreach (var category in new[] { ShopCategory.Melee, ShopCategory.Pistols, ShopCategory.Body, ShopCategory.Head, ShopCategory.Items })
            {
                var tab = Set(Add<ItemTypeButton>(category + "Tab", shop.transform), "category", category);
                Add<UnityEngine.UI.Button>("Button", tab.transform);
            }
            ((Component)Get(shop.GetComponent<ShopView>(), "itemViewButtonPrefab")).gameObject.AddComponent<RectTransform>();
            // The item list is the content that the bottom scroll moves.
            Set(shop.GetComponent<ShopView>(), "itemContentPanel", Get(Get(shop.GetComponent<ShopView>(), "bottomScroll"), "itemsPlace"));
            BuildAdsItem(Object("IAPView", canvas, typeof(IAPView), typeof(IAPUIController)).GetComponent<IAPView>());
            BuildOptions(Add<OptionsUIView>("OptionsUIView", canvas));
            var info = Add<InfoView>("InfoView", canvas);
            Set(info, "customInfos", new[] { Nested<InfoView>("CustomInfo", ("Text", "Made with Injectro"), ("IsTitle", true)) });
            BuildMap(Object("MapView", canvas, typeof(MapView), typeof(MapUIController)).GetComponent<MapView>());
            var skills = Object("SkillView", canvas, typeof(SkillView), typeof(SkillUIController)).GetComponent<SkillView>();
            ((GameObject)Get(Get(skills, "skillPanelPrefab"), "buyButton")).AddComponent<UnityEngine.UI.Image>().gameObject.AddComponent<UnityEngine.UI.Button>();
            Buttons((Component)Get(skills, "skillPanelPrefab"), "ShowInfo");
            Add<DailyTasksView>("DailyTasksView", canvas);
            var yesNo = Add<YesNoView>("YesNoView", canvas);
            Buttons(yesNo, "FirstButtonClick", "SecondButtonClick");
            foreach (var staff in new[] { "firstButtonStaff", "secondButtonStaff" })
            {
                // A button's icon sits in its own holder, which the view shows only with a sprite.
                ((Component)Get(Get(yesNo, staff), "ButtonImage")).transform.SetParent(Object(staff + "Icon", yesNo.transform).transform, false);
            }
            var privacy = Add<PrivacyPolicyView>("PrivacyPolicyView", canvas);
            Buttons(privacy, "AcceptButtonClicked", "CloseButtonClicked", "ShowPrivatePolicyClicked");
            // A placeholder: the policy's own address is not in the sources.
            Set(privacy, "policyLink", "https://example.com/privacy-policy");
        }
    }
}
