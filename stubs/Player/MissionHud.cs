// Stand-in of the engine's player: the mission scenes' SceneCanvas with the HUD views (see MissionScene.cs).
using System.Collections;
using System.Linq;
using System;
using Brarorix.Top.Common.FPSTest;
using Brarorix.Top.Common.Map;
using Brarorix.Top.Global.CanvasManager;
using Brarorix.Top.Global.MenuUI.Options.Common;
using Brarorix.Top.Mission.AirUI;
using Brarorix.Top.Mission.CarUI;
using Brarorix.Top.Mission.CommonGameUI.GameMessage;
using Brarorix.Top.Mission.CommonGameUI.UIBlood;
using Brarorix.Top.Mission.CommonGameUI.UIYouDied;
using Brarorix.Top.Mission.CommonGameUI;
using Brarorix.Top.Mission.DefaultUI;
using Brarorix.Top.Mission.Dialog;
using Brarorix.Top.Mission.FPSMetric;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.RewardUI;
using Brarorix.Top.Mission.TankUI;
using Brarorix.Top.Mission.WeaponSelector;
using UnityEditor.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;
using static Player.SceneParts;

namespace Player
{
    /// <summary>The mission's HUD: the SceneCanvas root with its views, built active, and each view's
    /// controller on its own root.</summary>
    public static class MissionHud
    {
        public static void Build()
        {
            var canvas = Object("SceneCanvas", null, typeof(RectTransform), typeof(Canvas), typeof(SceneCanvas)).transform;
            BuildCommonGameView(canvas);
            BuildDefaultView(canvas);
            var car = Add<CarView>("CarView", canvas);
            Set(car, "controllPanels", Panels(typeof(CarView), "CarControllPanel", car.transform));
            Buttons(car, "NextStation");
            QuestData.TutorialAgents(canvas.GetComponentInChildren<DefaultView>(), car);
            var tank = Add<TankView>("TankView", canvas);
            Set(tank, "controllPanels", Panels(typeof(TankView), "TankControllPanel", tank.transform));
            Buttons(tank, "NextStation");
            Add<AirView>("AirView", canvas);
            var died = Add<YouDiedView>("YouDiedView", canvas);
            Set(died, "messageKey", "Mission/YouDied");
            Set(died, "youDiedTexts", new[] { Add<Text>("YouDiedText", died.transform) });
            Buttons(Add<DialogView>("DialogView", canvas), "ContinueClick", "ExitClick");
            Add<WeaponSelectorView>("WeaponSelectorView", canvas);
            var reward = Add<RewardView>("RewardView", canvas);
            Buttons(reward, "OkButtonClick");
            // An active item prefab, as the asset is: the view's copies show without being switched on.
            ((Component)Get(reward, "itemViewPrefab")).gameObject.AddComponent<RectTransform>().gameObject.SetActive(true);

            MissionScene.Manager<CommonGameUIController>();
            var defaultUI = MissionScene.Manager<DefaultUIController>();
            Set(defaultUI, "interactButtonSprites", new[] { InteractButtonType.None, InteractButtonType.Car }
                .Select(type => Nested<DefaultUIController>("InteractSprite", ("InteractButtonType", type), ("Sprite", Blank<Sprite>("Interact" + type)))).ToArray());
            MissionScene.Manager<CarUIController>();
            MissionScene.Manager<TankUIController>();
            MissionScene.Manager<AirUIController>();
            var dialog = MissionScene.Manager<DialogUIController>();
            Set(dialog, "dummyCameraFollowTarget", new GameObject("DialogCameraTarget").transform);
            MissionScene.Manager<RewardUIController>();

            var fps = Object("FPSMetricManager", null, typeof(FPSCounter), typeof(FPSMetricManager)).GetComponent<FPSMetricManager>();
            Set(fps, "changeQualityOnFinish", true);
            Set(fps, "stopAfterTutorialScenario", true);
        }

        private static IList Panels(Type view, string entry, Transform place)
        {
            var type = NestedType(view, entry);
            return TypedList(type, new[] { UIVehicleControlType.Joystick, UIVehicleControlType.Buttons }
                .Select(control => Entry(type, ("controllType", control), ("panel", Object(control + "Panel", place)))));
        }

        /// <summary>The game view: a weapon selector of five 100-wide images spaced 20, pressed on the
        /// change-weapon button, the mark, blood, messages, quest timer, the player's widgets, the minimap
        /// and the pause, map and free gems buttons.</summary>
        private static void BuildCommonGameView(Transform canvas)
        {
            var view = Add<CommonGameView>("CommonGameView", canvas);
            var place = view.transform;
            Buttons(view, "OnPause", "MapClick");
            UnityEventTools.AddVoidPersistentListener(((Button)Get(view, "freeGemsButton")).onClick, view.FreeGemsClick);
            UnityEventTools.AddVoidPersistentListener(Button((GameObject)Get(view, "levelUpButton")).onClick, view.OnLevelUp);
            Trigger(((RectTransform)Get(view, "changeWeaponButtonTransform")).gameObject,
                (EventTriggerType.PointerDown, view.WeaponSelectorPointerDown), (EventTriggerType.PointerUp, view.WeaponSelectorPointerUp));
            var selector = (RectTransform)Get(view, "scrollableSelector");
            ((HorizontalLayoutGroup)Get(view, "scrollableSelectorLayoutGroup")).spacing = 20f;
            Set(view, "selectorImages", Enumerable.Range(0, 5).Select(i =>
            {
                var image = Object("SelectorImage" + i, selector, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
                image.rectTransform.sizeDelta = new Vector2(100f, 100f);
                return image;
            }).ToArray());
            var mark = (GameObject)Get(view, "markObject");
            Set(view, "markRect", mark.AddComponent<RectTransform>());
            var blood = (BloodEmitter)Get(view, "bloodEmitter");
            Set(blood, "fadeTime", 1f);
            Set(blood, "bloodImagesList", Enumerable.Range(0, 3).Select(i =>
            {
                var particle = Object("Blood" + i, blood.transform, typeof(RectTransform), typeof(UIPseudoparticle)).GetComponent<UIPseudoparticle>();
                // A drop stays hidden until the emitter throws it.
                Set(particle, "image", particle.gameObject.AddComponent<Image>()).GetComponent<Image>().enabled = false;
                return particle;
            }).ToList());
            var message = Prefab("InGameMessage", typeof(RectTransform), typeof(CanvasGroup), typeof(InGameMessage));
            Set(message.GetComponent<InGameMessage>(), "messageCanvas", message.GetComponent<CanvasGroup>());
            Set(message.GetComponent<InGameMessage>(), "messageRoot", message.GetComponent<RectTransform>());
            Set(view, "inGameMessagePrefab", message);
            Set(view, "messagePresets", TypedList(NestedType(typeof(CommonGameView), "MessagePreset"),
                ((MessageType[])Enum.GetValues(typeof(MessageType))).Select(type => Nested<CommonGameView>("MessagePreset", ("PresetType", type), ("PresetColor", type == MessageType.Experience ? Color.yellow : Color.white)))));
            Set(view, "maxMessageCount", 3);
            Set(view, "startedShowTime", 0.5f);
            Set(view, "messageLifeTime", 2f);
            ((Image)Get(view, "rewardVisualizationImagePrefab")).gameObject.AddComponent<RectTransform>();
            Set(view, "rewardVisualizationAnimationCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));

            Add<PlayerHPSliderDisplay>("HPSlider", place);
            var stamina = Add<PlayerStaminaSliderDisplay>("StaminaSlider", place);
            Set(stamina, "blinkerFirstColor", Color.white);
            Set(stamina, "blinkerSecondColor", Color.red);
            // The blinker shows only once stamina runs low.
            ((Image)Get(stamina, "blinker")).gameObject.SetActive(false);
            Add<PlayerArmorSliderDisplay>("ArmorSlider", place);
            Add<PlayerExperienceSliderDisplay>("ExperienceSlider", place);
            Add<PlayerWeaponDisplay>("WeaponDisplay", place);
            foreach (var item in new[] { "Item/SmallMedkit", "Item/Armor", "Item/RepairKit" })
            {
                Set(Add<PlayerEquipmentItemDisplay>(item, place), "itemType", item);
            }
            var police = Add<PlayerPoliceAggroDisplay>("PoliceAggro", place);
            Set(police, "policeAggroObjects", Enumerable.Range(1, 5).Select(star =>
            {
                var icon = Object("Star" + star, police.transform, typeof(Image), typeof(Animator));
                return new PoliceAggroContainer { policeAggroIcon = icon, PoliceAggroAnimator = icon.GetComponent<Animator>() };
            }).ToArray());
            var map = Add<MapCanvas>("MapCanvas", (RectTransform)Get(view, "mapPanelTransform"));
            Set(map, "mapRange", 50f);
            Set(map, "rotateMap", true);
            Set(map, "drawArrowsWhenOffscreen", true);
        }

        /// <summary>The on-foot controls: the right panels Walking, Swimming and Ragdoll, a crosshair of four
        /// parts, the touch pad.</summary>
        private static void BuildDefaultView(Transform canvas)
        {
            var view = Add<DefaultView>("DefaultView", canvas);
            var place = view.transform;
            Trigger(Object("TouchPad", place, typeof(RectTransform)), (EventTriggerType.PointerDown, view.TouchPadPointerDown), (EventTriggerType.PointerUp, view.TouchPadPointerUp));
            Set(view, "rightControllPanels", ((RightControllPanelType[])Enum.GetValues(typeof(RightControllPanelType))).Select(type =>
                Nested<DefaultView>("RightControll", ("Type", type), ("Panel", Object(type + "Panel", place)), ("SprintStatus", type == RightControllPanelType.Walking)))
                .ToArray());
            Set(view, "hitMark", Object("HitMark", place, typeof(RectTransform), typeof(CanvasGroup)).GetComponent<CanvasGroup>());
            var crosshair = (GameObject)Get(view, "crosshair");
            Set(view, "crosshairParts", new[] { Vector2.up, Vector2.down, Vector2.left, Vector2.right }.Select(offset =>
            {
                var part = Object("Part" + offset, crosshair.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
                part.rectTransform.anchoredPosition = offset * 20f;
                return part;
            }).ToArray());
        }

    }
}
