// Stand-in of the engine's player: the Global scene asset, built in code. The GlobalContext comes
// first; each Global and Common manager sits on a scanned [Singleton] root; the GlobalCanvas root
// holds the menu screens and their controllers. Roots survive every later load.
using System;
using System.Linq;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Database;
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
using Brarorix.Top.Mission.VehicleControl;
using Brarorix.Top.UI.IAP;
using UnityEngine;
using static Player.SceneParts;

namespace Player
{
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
            Manager<LightManager>();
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
            preview.HorizontalSpeedCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            preview.VerticalSpeedCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            preview.ResetSpeedCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            preview.IdleSpeedCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            Manager<UICameraManager>();
            Manager<MapManager>();
            Manager<VehicleGlobalControlManager>();
            Set(Add<LightInstance>("MenuLight"), "lightType", LightType.Menu);

            BuildCanvas();
        }

        /// <summary>A button under the view for each handler it names, sounding a click.</summary>
        private static void Buttons(Component view, params string[] handlers)
        {
            foreach (var handler in handlers)
            {
                var method = view.GetType().GetMethod(handler);
                var button = Object(handler, view.transform, typeof(UnityEngine.UI.Image), typeof(UnityEngine.UI.Button), typeof(ButtonClickSound));
                Set(button.GetComponent<ButtonClickSound>(), "sound", SoundType.ButtonClick);
                button.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => method.Invoke(view, null));
            }
        }

        /// <summary>The options screen: two car and two tank control layouts, a tab for each kind.</summary>
        private static void BuildOptions(OptionsUIView options)
        {
            var place = options.transform;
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

        /// <summary>Entries of a private serialized struct or class, field values by name.</summary>
        public static Array Entries(Type owner, string nestedType, params (string Field, object Value)[] fields)
        {
            var type = owner.GetNestedType(nestedType, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
            object entry = Activator.CreateInstance(type);
            foreach (var (field, value) in fields)
            {
                entry = Set(entry, field, value);
            }
            var entries = Array.CreateInstance(type, 1);
            entries.SetValue(entry, 0);
            return entries;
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
            Set(loading, "hintPanels", new[] { Object("HintPanel", loading.transform) });

            var toolbar = Add<MenuToolbarView>("MenuToolbarView", canvas);
            Buttons(toolbar, "PlayButtonClick", "GoToMenuButtonClick", "AddMoneyButtonClick", "AddGemsButtonClick");
            foreach (var currency in new[] { "Currency/Money", "Currency/Gems" })
            {
                var display = Add<AmountDisplay>(currency, toolbar.transform);
                Set(display, "isGlobalContext", true);
            }

            var main = Object("MainUIView", canvas, typeof(MainUIView), typeof(MainUIController));
            Set(main.GetComponent<MainUIController>(), "availableAnimations", new[] { "General", "Pistols" });
            Buttons(main.GetComponent<MainUIView>(), "ContinueGameButtonClick", "ShopButtonClick", "SkillsButtonClick", "DailyTasksButtonClick",
                "SettingsButtonClick", "InfoButtonClick", "ExitButtonClick");
            Set(main.GetComponent<MainUIView>(), "mannequinPrefab", GameData.Mannequin());
            Object("TouchPad", (Transform)Get(main.GetComponent<MainUIView>(), "playerPlace"), typeof(InputTouchPad));
            Set(Add<LocalizedText>("PlayLabel", toolbar.transform).gameObject.AddComponent<UnityEngine.UI.Text>(), "m_Text", "Menu/Play");
            var shop = Object("ShopView", canvas, typeof(ShopView), typeof(ShopUIController));
            Set(shop.GetComponent<ShopView>(), "playerMannequin", GameData.Mannequin());
            foreach (var category in new[] { ShopCategory.Melee, ShopCategory.Pistols, ShopCategory.Body, ShopCategory.Head, ShopCategory.Items })
            {
                var tab = Set(Add<ItemTypeButton>(category + "Tab", shop.transform), "category", category);
                Add<UnityEngine.UI.Button>("Button", tab.transform);
            }
            Object("IAPView", canvas, typeof(IAPView), typeof(IAPUIController));
            BuildOptions(Add<OptionsUIView>("OptionsUIView", canvas));
            var info = Add<InfoView>("InfoView", canvas);
            Set(info, "customInfos", Entries(typeof(InfoView), "CustomInfo", ("Text", "Made with Injectro"), ("IsTitle", true)));
            Object("MapView", canvas, typeof(MapView), typeof(MapUIController));
            Object("SkillView", canvas, typeof(SkillView), typeof(SkillUIController));
            Add<DailyTasksView>("DailyTasksView", canvas);
            Buttons(Add<YesNoView>("YesNoView", canvas), "FirstButtonClick", "SecondButtonClick");
            Buttons(Add<PrivacyPolicyView>("PrivacyPolicyView", canvas), "AcceptButtonClicked", "CloseButtonClicked");
        }
    }
}
