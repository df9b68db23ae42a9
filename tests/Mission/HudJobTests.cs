/*
 * Drives the mission's HUD and screens through GameTest: EnterMission starts the game, runs
 * optional menu setup, presses Continue, then waits for the SkyscraperCity location scene and two
 * frames. Each test then calls beans from the current SceneContext or from Bean in GameTest, and
 * finds UI objects under a view by their field names. Setup such as equipping a Glock, marking the
 * tutorial as passed or saving preferences and items runs before Continue, so the mission starts
 * with it. The checks cover weapon selection and drag switching, messages, blood and target marks,
 * the quest timer, skills, swimming, vehicle control layouts, the air view, death, dialogs,
 * rewards, the pause menu, the widgets and the FPS metric.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Database;
using Brarorix.Top.Common.FPSTest;
using Brarorix.Top.Common.Input;
using Brarorix.Top.Common.PanelManager;
using Brarorix.Top.Common.PanelManager.UI;
using Brarorix.Top.Common.Stats;
using Brarorix.Top.Common.Weapon;
using Brarorix.Top.Global.LoadScene;
using Brarorix.Top.Global.MainUIPanel;
using Brarorix.Top.Global.Map;
using Brarorix.Top.Global.MenuUI.Options.Common;
using Brarorix.Top.Global.MenuUI.Options.OptionsUIPanel;
using Brarorix.Top.Global.Performance;
using Brarorix.Top.Global.Preference;
using Brarorix.Top.Global.SlotsManager;
using Brarorix.Top.Global.Stats;
using Brarorix.Top.Global.Storage;
using Brarorix.Top.Global.TimeScale;
using Brarorix.Top.Mission.Actor.DefaultActor;
using Brarorix.Top.Mission.Actor.SwimmingActor;
using Brarorix.Top.Mission.AirUI;
using Brarorix.Top.Mission.Camera;
using Brarorix.Top.Mission.CarUI;
using Brarorix.Top.Mission.CommonGameUI;
using Brarorix.Top.Mission.CommonGameUI.GameMessage;
using Brarorix.Top.Mission.CommonGameUI.UIBlood;
using Brarorix.Top.Mission.CommonGameUI.UIYouDied;
using Brarorix.Top.Mission.DailyTasksUIPanel;
using Brarorix.Top.Mission.DefaultUI;
using Brarorix.Top.Mission.Dialog;
using Brarorix.Top.Mission.FPSMetric;
using Brarorix.Top.Mission.Inventory;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.Player.ExpManager;
using Brarorix.Top.Mission.QuestManager;
using Brarorix.Top.Mission.RewardUI;
using Brarorix.Top.Mission.SkillUIPanel;
using Brarorix.Top.Mission.TankUI;
using Brarorix.Top.Mission.TargetMark;
using Brarorix.Top.Mission.WeaponSelector;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.TestTools;
using UnityEngine.UI;

namespace Brarorix.Tests.Mission
{
    /// <summary>The mission's HUD and screens, each entered from the Menu as the program does.</summary>
    public class HudJobTests : GameTest
    {
        /// <summary>
        /// Reads the current SceneContext on each call, so once EnterMission has finished it
        /// returns the mission scene's beans.
        /// </summary>
        private static T Scene<T>() where T : IBean => SceneContext.Instance.GetBean<T>();

        /// <summary>From the Menu (where inMenu may prepare the profile) into the mission, as Continue does.</summary>
        private static IEnumerator EnterMission(Action inMenu = null)
        {
            yield return StartGame();
            // inMenu runs after StartGame and before the Continue click, so anything it saves is
            // already in place when the mission loads.
            inMenu?.Invoke();
            Bean<MainUIView>().ContinueGameButtonClick();
            yield return Until(() => Bean<ILoadSceneManager>().IsLocationSceneLoaded("SkyscraperCity"));
            yield return Frames(2);
        }

        /// <summary>The UI object a view holds under the name of its field, as the scene builds it.</summary>
        private static T UI<T>(object view, string name) where T : Component
        {
            // Passing true also searches inactive children; the result is the first component
            // whose GameObject name matches, and First throws InvalidOperationException when no
            // name matches.
            return ((Component)view).GetComponentsInChildren<T>(true).First(c => c.name == name);
        }

        /// <summary>
        /// The cast goes through object because T is an interface type; it throws if the bean is
        /// not a Component.
        /// </summary>
        private static GameObject View<T>() where T : IBean => ((Component)(object)Scene<T>()).gameObject;

        private static IView Content() => Bean<IPanelManager>().GetCurrentOpenedContentView();

        private static IPlayerManager Player => Scene<IPlayerManager>();

        private static void Hit(float damage)
        {
            // Applies the damage to the player's own ID as Simple damage, at the origin and
            // pointing forward.
            Player.Hit(Player.GetPlayerID(), -1, damage, DamageType.Simple, Vector3.zero, Vector3.forward);
        }

        /// <summary>
        /// The press starts at the origin and the pointer sits at (x, 0), so x is also the distance
        /// moved since the press.
        /// </summary>
        private static PointerEventData Press(float x) => new PointerEventData { pointerId = 0, position = new Vector2(x, 0f), pressPosition = Vector2.zero };

        /// <summary>A click on the button the scene joins to the view's handler.</summary>
        private static void Click(object view, string handler) => UI<Button>(view, handler).onClick.Invoke();

        /// <summary>The change-weapon button's pointer events.</summary>
        private static EventTrigger WeaponButton(CommonGameView hud) => UI<EventTrigger>(hud, "changeWeaponButtonTransform");

        /// <summary>Bat and a bought Glock with 30 rounds, equipped in the menu before the mission.</summary>
        private static void EquipGlock()
        {
            Bean<IStorageManager>().SetItemCount("Weapon/Glock", 1);
            Bean<IStorageManager>().SetItemCount("Ammo/9mm", 30);
            // The Glock goes into a slot next to the bat; the selector test expects it in the
            // second slot.
            Bean<ISlotsManager>().EquipItem("Weapon/Glock");
        }

        /// <summary>A returning player: Continue runs the global game (Mission0), where no quest runs at the spawn.</summary>
        private static void PassedTutorial() => Bean<IPreferenceManager>().SaveValue("TutorialIsPassedKey", true);

        /// <summary>
        /// Builds the dialog asset in memory, with its lines in the given order.
        /// </summary>
        private static CompleteDialog Dialog(params DialogReplica[] replicas)
        {
            var dialog = ScriptableObject.CreateInstance<CompleteDialog>();
            dialog.Replics = replicas.ToList();
            return dialog;
        }

        /// <summary>
        /// Without the include-inactive flag, GetComponentsInChildren counts only components on
        /// active objects, so the result is the number of items shown.
        /// </summary>
        private static int Active<T>(Component root) where T : Component => root.GetComponentsInChildren<T>().Length;

        [UnityTest]
        public IEnumerator Continue_shows_the_game_view_over_the_on_foot_controls()
        {
            yield return EnterMission();
            Assert.IsTrue(View<ICommonGameView>().activeInHierarchy);
            Assert.AreSame(Scene<IDefaultView>(), Content());
            // Fails if an error or exception was logged during entry without a matching LogAssert
            // expectation.
            LogAssert.NoUnexpectedReceived();
        }

        [UnityTest]
        public IEnumerator A_tap_opens_the_weapon_selector_and_a_pick_makes_that_weapon_current()
        {
            yield return EnterMission(EquipGlock);
            var hud = (CommonGameView)Scene<ICommonGameView>();
            var inventory = Scene<IInventoryManager>();

            // A press and release at the same point, with no movement, counts as a tap.
            WeaponButton(hud).OnPointerDown(Press(0f));
            WeaponButton(hud).OnPointerUp(Press(0f));
            var selector = (WeaponSelectorView)Scene<IWeaponSelectorView>();
            Assert.IsTrue(selector.gameObject.activeSelf);
            Assert.IsTrue(Bean<IPanelManager>().IsHaveOpenedPopup());
            // Slots run bat then Glock, and only the Glock's slot shows an ammo label.
            Assert.AreEqual(new[] { false, true }, selector.GetComponentsInChildren<WeaponSelectorSlot>().Select(slot => UI<Text>(slot, "ammoText").gameObject.activeSelf));

            // Index 1 is the Glock's slot.
            selector.SelectWeapon(1);
            Assert.AreEqual("Weapon/Glock", inventory.GetCurrentWeaponInfo().GetName());
            var display = hud.GetComponentInChildren<PlayerWeaponDisplay>();
            Assert.AreSame(inventory.GetCurrentWeapon().Icon, UI<Image>(display, "weaponImage").sprite);
            // The label shows the loaded ammo, a slash, then 30, the count EquipGlock stored.
            Assert.AreEqual(inventory.GetLoadedAmmo() + "/30", UI<Text>(display, "ammoText").text);
            Assert.IsFalse(selector.gameObject.activeSelf);
        }

        [UnityTest]
        public IEnumerator A_drag_switches_once_per_step_and_opens_nothing_and_a_quest_weapon_blocks_taps()
        {
            yield return EnterMission(EquipGlock);
            var hud = (CommonGameView)Scene<ICommonGameView>();
            int switches = 0;
            Scene<IInventoryManager>().AddListener<ChangeCurrentWeaponEvent>(e => switches++);
            // One event object is reused for the whole drag, and its position is moved between
            // frames; switches are counted from ChangeCurrentWeaponEvent.
            var drag = Press(0f);
            drag.dragging = true;
            WeaponButton(hud).OnPointerDown(drag);
            // The expected counts put the first switch between 50 and 70 units of drag and the
            // second between 170 and 190, with none added between 70 and 170.
            foreach (var (x, expected) in new[] { (50f, 0), (70f, 1), (170f, 1), (190f, 2) })
            {
                drag.position = new Vector2(x, 0f);
                // A frame passes after each move before the count is read.
                yield return null;
                Assert.AreEqual(expected, switches, "after a drag of " + x);
            }
            WeaponButton(hud).OnPointerUp(drag);
            // Releasing at the end of a drag must not open the selector.
            Assert.IsFalse(View<IWeaponSelectorView>().activeSelf);

            // With a quest weapon equipped, even a plain tap must leave the selector closed.
            Scene<IQuestManager>().EquipQuestWeapon("Weapon/QuestPistol");
            WeaponButton(hud).OnPointerDown(Press(0f));
            WeaponButton(hud).OnPointerUp(Press(0f));
            Assert.IsFalse(View<IWeaponSelectorView>().activeSelf);
        }

        [UnityTest]
        public IEnumerator In_game_messages_show_in_turn_in_their_colour_at_most_three_then_go_back_to_the_pool()
        {
            yield return EnterMission();
            var hud = (Component)Scene<ICommonGameView>();
            // Five messages are queued at once, more than the three expected on screen together.
            for (int i = 0; i < 5; i++)
            {
                Scene<ICommonGameUIController>().CreateInGameMessage("+10 EXP", MessageType.Experience);
            }
            yield return null;
            var first = hud.GetComponentInChildren<InGameMessage>();
            // Experience messages are expected in yellow.
            Assert.AreEqual(("+10 EXP", Color.yellow), (UI<Text>(first, "messageText").text, UI<Text>(first, "messageText").color));
            yield return Seconds(0.3f);
            // 0.3 s after the first message appeared only one is shown, so queued messages start
            // apart in time.
            Assert.AreEqual(1, Active<InGameMessage>(hud), "startedShowTime apart");
            int most = 0;
            // The increment clause runs after each frame, so most tracks the peak number of active
            // messages over 250 frames.
            for (int i = 0; i < 250; i++, most = Math.Max(most, Active<InGameMessage>(hud)))
            {
                yield return null;
            }
            Assert.AreEqual(3, most, "maxMessageCount");
            // After those frames no message object is still active.
            Assert.AreEqual(0, Active<InGameMessage>(hud), "pooled after messageLifeTime");
        }

        [UnityTest]
        public IEnumerator A_hit_bleeds_on_the_screen_and_a_target_point_marks_its_distance_for_half_a_second()
        {
            yield return EnterMission(PassedTutorial);
            var hud = (Component)Scene<ICommonGameView>();
            // Collects the blood images whether or not they are enabled, so both counts use the
            // same set.
            var blood = hud.GetComponentsInChildren<UIPseudoparticle>().Select(p => p.GetComponent<Image>()).ToArray();
            Hit(10f);
            // A 10-point hit enables exactly one blood image, and after 1.1 s none is left.
            Assert.AreEqual(1, blood.Count(image => image.enabled));
            yield return Seconds(1.1f);
            Assert.AreEqual(0, blood.Count(image => image.enabled), "hidden after fadeTime");

            // A point 30 units ahead on z is expected to read "30 M".
            Scene<ITargetMarkManager>().UpdateSetTargetPoint(Player.GetPlayerPosition() + new Vector3(0f, 0f, 30f));
            var mark = UI<Transform>(hud, "markObject").gameObject;
            Assert.IsTrue(mark.activeSelf);
            Assert.AreEqual("30 M", UI<Text>(hud, "markDistanceText").text);
            // The 0.6 s wait is longer than the half second the mark is expected to stay.
            yield return Seconds(0.6f);
            Assert.IsFalse(mark.activeSelf);
        }

        [UnityTest]
        public IEnumerator A_quest_timer_shows_minutes_and_seconds_until_it_is_switched_off()
        {
            yield return EnterMission(PassedTutorial);
            var hud = (Component)Scene<ICommonGameView>();
            Scene<IQuestManager>().SetQuestTime(125f);
            Scene<IQuestManager>().SetCheckQuestTimer(true);
            yield return null;
            Assert.IsTrue(UI<Transform>(hud, "questTimerParent").gameObject.activeSelf);
            // 125 seconds shows as 02:05: two minutes and five seconds, each padded to two digits.
            Assert.AreEqual("02:05", UI<Text>(hud, "questTimerLabel").text);

            Scene<IQuestManager>().SetCheckQuestTimer(false);
            yield return null;
            Assert.IsFalse(UI<Transform>(hud, "questTimerParent").gameObject.activeSelf);
        }

        [UnityTest]
        public IEnumerator A_level_up_lights_the_button_whose_skills_screen_over_the_paused_game_sells_levels_for_skill_points()
        {
            yield return EnterMission();
            var hud = (CommonGameView)Scene<ICommonGameView>();
            var storage = Bean<IStorageManager>();
            var button = UI<Transform>(hud, "levelUpButton").gameObject;
            Assert.IsFalse(button.activeSelf);
            // 150 experience is expected to light the button and leave 5 skill points in storage.
            Scene<IExpManager>().AddExperience(150f);
            Assert.IsTrue(button.activeSelf);
            Assert.AreEqual(5, storage.SkillPoints);

            Click(hud, "levelUpButton");
            Assert.AreSame(Bean<ISkillView>(), Content());
            // Opening the skills screen also pauses time.
            Assert.IsTrue(Bean<ITimeScaleManager>().IsPause());
            var panels = Bean<SkillView>().GetComponentsInChildren<SkillInfoPanel>();
            var maxHP = Bean<IStatsManager>().GetStatValue(StatTypes.MaxHP);
            Click(panels[0], "buyButton");
            Assert.AreEqual(4, storage.SkillPoints);
            Assert.Greater(Bean<IStatsManager>().GetStatValue(StatTypes.MaxHP), maxHP);
            Click(panels[0], "buyButton");
            // The first buy costs 1 point (5 to 4) and raises MaxHP; the second costs 2 (4 to 2)
            // and reaches the skill's last level, where buy is hidden.
            Assert.AreEqual(2, storage.SkillPoints);
            Assert.IsFalse(UI<Button>(panels[0], "buyButton").gameObject.activeSelf, "the last level hides buy");
            Assert.IsTrue(UI<Button>(panels[1], "buyButton").gameObject.activeSelf);
            var info = UI<Transform>(panels[1], "infoPanel").gameObject;
            bool shown = info.activeSelf;
            Click(panels[1], "ShowInfo");
            // Comparing against the state before the click makes the check hold whichever way the
            // panel started.
            Assert.AreNotEqual(shown, info.activeSelf, "the info button toggles its own panel's info");
        }

        [UnityTest]
        public IEnumerator Swimming_shows_its_panel_without_crosshair_and_walking_its_own()
        {
            yield return EnterMission();
            var view = (Component)Scene<IDefaultView>();
            // Each mode panel is named after the mode followed by "Panel".
            bool Shown(string panel) => UI<Transform>(view, panel + "Panel").gameObject.activeSelf;

            Scene<ISwimmingPlayerActor>().Play();
            Assert.IsTrue(Shown("Swimming") && !Shown("Walking"));
            Assert.IsFalse(UI<Transform>(view, "crosshair").gameObject.activeSelf);
            Scene<IDefaultPlayerActor>().Play();
            Assert.IsTrue(Shown("Walking") && !Shown("Swimming"));
        }

        [UnityTest]
        public IEnumerator The_options_control_layout_shows_only_its_panel_in_car_and_tank_and_the_radio_steps_on()
        {
            yield return EnterMission();
            var car = (Component)Scene<ICarView>();
            var tank = (Component)Scene<ITankView>();
            // The game is paused first, and the menu's settings button then opens the options
            // view.
            Click(Scene<ICommonGameView>(), "OnPause");
            Bean<MainUIView>().SettingsButtonClick();
            // The next arrow selects Buttons and the previous arrow selects Joystick; after each
            // click, the car and tank views must each show only the panel named after that type.
            foreach (var (arrow, type) in new[] { ("chooseNextControlPanelButton", UIVehicleControlType.Buttons), ("choosePrewControlPanelButton", UIVehicleControlType.Joystick) })
            {
                Click(Bean<OptionsUIView>(), arrow);
                foreach (var view in new[] { car, tank })
                {
                    // This includes inactive children, then keeps active objects whose names end
                    // in Panel; exactly one name must remain.
                    Assert.AreEqual(new[] { type.ToString() + "Panel" }, view.GetComponentsInChildren<Transform>(true)
                        .Where(t => t.name.EndsWith("Panel") && t.gameObject.activeSelf).Select(t => t.name).ToArray());
                }
            }

            Click(car, "NextStation");
            // One step from the starting station shows Radio/Rock.
            Assert.AreEqual("Radio/Rock", UI<Text>(car, "radioName").text);
        }

        [UnityTest]
        public IEnumerator The_air_view_opens_as_the_content()
        {
            yield return EnterMission();
            Scene<IAirView>().Open();
            Assert.AreSame(Scene<IAirView>(), Content());
            // The air view becomes the content while the game view stays active under it.
            Assert.IsTrue(View<ICommonGameView>().activeSelf);
        }

        [UnityTest]
        public IEnumerator A_lethal_hit_shows_you_died_until_the_player_comes_back_with_full_health()
        {
            yield return EnterMission();
            // 1000 damage is expected to kill; the You died view replaces the content and the game
            // view is hidden.
            Hit(1000f);
            var died = (Component)Scene<IYouDiedView>();
            Assert.AreSame(died, Content());
            Assert.AreEqual("You died", died.GetComponentInChildren<Text>().text);
            Assert.IsFalse(View<ICommonGameView>().activeSelf);

            // Waits for the respawn, with 3000 passed to Until as its bound.
            yield return Until(() => Player.IsAlive(), 3000);
            Assert.IsTrue(View<ICommonGameView>().activeSelf);
            Assert.IsFalse(died.gameObject.activeSelf);
            // The player comes back with HP equal to max HP.
            Assert.AreEqual(Player.GetPlayerMaxHP(), Player.GetPlayerHP());
        }

        [UnityTest]
        public IEnumerator A_dialog_pauses_the_game_under_its_camera_and_gives_everything_back_after_its_last_line()
        {
            yield return EnterMission();
            // The two lines use different speaker types, yet both show the speaker name in the
            // same colour.
            var dialog = Dialog(new DialogReplica { SpeakerNameKey = "Mike", ReplicaKey = "Hello", SpeakerType = SpeakerType.Player },
                new DialogReplica { SpeakerNameKey = "Anna", ReplicaKey = "Bye", SpeakerType = SpeakerType.OnlyPhone });
            var camera = Scene<ICameraManager>();
            // The camera mode name and follow target are saved here to compare once the dialog
            // closes.
            var (mode, target) = (camera.GetCurrentMode().GetName(), camera.GetFollowTarget());
            var view = (DialogView)Scene<IDialogView>();
            int calls = 0;

            view.OpenWithDialog(dialog, () => calls++);
            Assert.IsTrue(Bean<ITimeScaleManager>().IsPause());
            Assert.IsFalse(View<ICommonGameView>().activeSelf);
            Assert.AreEqual("DialogCameraBehaviour", camera.GetCurrentMode().GetName());
            // The text is the speaker name and a colon inside a rich-text colour tag, followed by
            // the line.
            Assert.AreEqual("<color=#FF9402>Mike:</color> Hello", UI<Text>(view, "dialogText").text);
            Click(view, "ContinueClick");
            Assert.AreEqual("<color=#FF9402>Anna:</color> Bye", UI<Text>(view, "dialogText").text);
            // Continuing past the last line closes the dialog.
            Click(view, "ContinueClick");

            Assert.AreSame(Scene<IDefaultView>(), Content());
            Assert.IsTrue(View<ICommonGameView>().activeSelf);
            Assert.IsFalse(Bean<ITimeScaleManager>().IsPause());
            Assert.AreEqual((mode, target), (camera.GetCurrentMode().GetName(), camera.GetFollowTarget()));
            // The close callback runs exactly once.
            Assert.AreEqual(1, calls);
        }

        [UnityTest]
        public IEnumerator Rewards_show_their_amounts_and_ok_sends_the_icons_flying_to_the_hud()
        {
            yield return EnterMission();
            var rewards = Scene<IRewardUIController>();
            var view = (RewardView)Scene<IRewardView>();
            var icon = Bean<IDatabaseManager>().GetInfo<WeaponInfo>("Weapon/Glock").Icon;
            string[] Amounts() => view.GetComponentsInChildren<RewardItemView>().Select(item => UI<Text>(item, "amountText").text).ToArray();

            rewards.ShowReward(new List<RewardItem>());
            // An empty list opens nothing.
            Assert.IsFalse(view.gameObject.activeSelf, "nothing to show");
            rewards.ShowReward(new List<RewardItem> { new RewardItem { Icon = icon, Amount = 100 }, new RewardItem { Icon = icon, Amount = 1, IsWeaponReward = true } });
            Assert.AreEqual(new[] { "100", "1" }, Amounts());
            rewards.ShowReward(new List<RewardItem> { new RewardItem { Icon = icon, Amount = 50 } });
            yield return null;
            // A second ShowReward replaces the items shown; after one frame, only the new amount
            // is listed.
            Assert.AreEqual(new[] { "50" }, Amounts());

            Click(view, "OkButtonClick");
            Assert.IsFalse(view.gameObject.activeSelf);
            var hud = (Component)Scene<ICommonGameView>();
            // OK hides the view and leaves one copy of the icon under the HUD, matching the single
            // reward left.
            Assert.AreEqual(1, hud.GetComponentsInChildren<Image>().Count(image => image.sprite == icon));
            yield return Seconds(1.2f);
            // After 1.2 s that flying copy is gone from the HUD.
            Assert.AreEqual(0, hud.GetComponentsInChildren<Image>().Count(image => image.sprite == icon), "pooled");
        }

        [UnityTest]
        public IEnumerator The_pause_button_opens_the_menu_over_the_paused_game_and_it_opens_the_daily_tasks()
        {
            yield return EnterMission();
            Click(Scene<ICommonGameView>(), "OnPause");
            Assert.AreSame(Bean<MainUIView>(), Content());
            Assert.IsTrue(Bean<ITimeScaleManager>().IsPause());
            Bean<MainUIView>().DailyTasksButtonClick();
            // From the pause menu, the daily tasks button makes DailyTasksView the content.
            Assert.AreSame(Bean<DailyTasksView>(), Content());
        }

        [UnityTest]
        public IEnumerator The_widgets_follow_health_medkits_stamina_weapon_and_experience()
        {
            // Two small medkits are stored before entry, so one use leaves a count of 1.
            yield return EnterMission(() => Bean<IStorageManager>().SetItemCount("Item/SmallMedkit", 2));
            var hud = (Component)Scene<ICommonGameView>();
            var health = UI<Slider>(hud.GetComponentInChildren<PlayerHPSliderDisplay>(), "slider");
            Hit(60f);
            Assert.AreEqual(Player.GetPlayerHP(), health.value);
            var hp = Player.GetPlayerHP();
            // Raising UseMedKit once is expected to use one medkit and raise the slider above the
            // HP after the hit.
            Bean<IInputManager>().RaiseInputEvent(InputType.UseMedKit, 1f);
            Assert.Greater(health.value, hp);
            Assert.AreEqual("1", UI<Text>(UI<PlayerEquipmentItemDisplay>(hud, "Item/SmallMedkit"), "amountText").text);

            var blinker = UI<Image>(hud.GetComponentInChildren<PlayerStaminaSliderDisplay>(), "blinker").gameObject;
            Assert.IsFalse(blinker.activeSelf);
            // Jumps until stamina is at or below 20% of its maximum (for a maximum of 100, until
            // 20 or less), where the blinker must show.
            while (Player.GetPlayerStamina() > Player.GetPlayerMaxStamina() * 0.2f)
            {
                Player.ConfirmStaminaAction(StaminaActionType.Jump);
            }
            Assert.IsTrue(blinker.activeSelf);

            // Without EquipGlock the bat is current, and its ammo label stays hidden.
            Assert.IsFalse(UI<Text>(hud.GetComponentInChildren<PlayerWeaponDisplay>(), "ammoText").gameObject.activeSelf, "a bat has no ammo");
            Scene<IExpManager>().AddExperience(40f);
            // The 1e-4 tolerance allows float rounding between the level progress and the slider.
            Assert.AreEqual(Scene<IExpManager>().GetLevelProgress(), UI<Slider>(hud.GetComponentInChildren<PlayerExperienceSliderDisplay>(), "slider").value, 1e-4f);
        }

        [UnityTest]
        public IEnumerator The_fps_metric_picks_high_quality_at_50_fps_and_saves_that_it_ran()
        {
            yield return EnterMission();
            var metric = (FPSMetricManager)Scene<IFPSMetricManager>();
            // Waits, with 2600 as the bound, until the metric manager disables itself.
            yield return Until(() => !metric.enabled, 2600);
            Assert.AreEqual(QualityOption.High, Bean<IQualityManager>().GetCurrentConfigIndex());
            Assert.IsTrue(Bean<IPreferenceManager>().LoadValue("FPSMetricPerformed", false));
            // The metric picks High quality, saves its run flag and deactivates its object.
            Assert.IsFalse(metric.gameObject.activeSelf);
        }

        [UnityTest]
        public IEnumerator A_saved_fps_metric_stays_off_at_load()
        {
            yield return EnterMission(() => Bean<IPreferenceManager>().SaveValue("FPSMetricPerformed", true));
            var metric = (FPSMetricManager)Scene<IFPSMetricManager>();
            // With the flag saved before entry, neither the manager nor its FPSCounter is enabled.
            Assert.IsFalse(metric.enabled || metric.GetComponent<FPSCounter>().enabled);
        }

        [UnityTest]
        public IEnumerator An_exit_mid_dialog_gives_everything_back_and_a_plain_open_is_refused()
        {
            yield return EnterMission();
            var dialog = Dialog(new DialogReplica { SpeakerNameKey = "Mike", ReplicaKey = "Hello" }, new DialogReplica { SpeakerNameKey = "Mike", ReplicaKey = "Bye" });
            var view = (DialogView)Scene<IDialogView>();
            int calls = 0;
            // Assert.Throws requires exactly Exception here, not a subclass, when Open is called
            // without a dialog.
            Assert.Throws<Exception>(() => view.Open());

            view.OpenWithDialog(dialog, () => calls++);
            // Exiting mid-dialog restores the content, the time scale and the camera, and runs the
            // callback once, just as finishing does.
            Click(view, "ExitClick");
            Assert.AreSame(Scene<IDefaultView>(), Content());
            Assert.IsFalse(Bean<ITimeScaleManager>().IsPause());
            Assert.AreNotEqual("DialogCameraBehaviour", Scene<ICameraManager>().GetCurrentMode().GetName());
            Assert.AreEqual(1, calls);
        }
    }
}
