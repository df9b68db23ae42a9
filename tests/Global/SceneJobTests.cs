/*
 * Follows the way from the main menu into a mission and checks each service that reacts along it.
 * ContinueIntoTheGame presses continue and waits until the location city is the active scene, and
 * most tests check their state from that point. Listeners registered in the global context record
 * the order of scene loads and pause events. Scene objects are found by the names of their
 * serialized fields through Child. Time, light and quality checks read engine state, such as
 * Time.timeScale, Shader.globalMaximumLOD and active flags, directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Global.CanvasManager;
using Brarorix.Top.Global.GameMode;
using Brarorix.Top.Global.Light;
using Brarorix.Top.Global.Loading;
using Brarorix.Top.Global.LoadScene;
using Brarorix.Top.Global.Localization;
using Brarorix.Top.Global.MainUIPanel;
using Brarorix.Top.Global.MenuUI.Options.OptionsUIPanel;
using Brarorix.Top.Global.MenuUIToolbar;
using Brarorix.Top.Global.Performance;
using Brarorix.Top.Global.TimeScale;
using Brarorix.Top.Global.VFX;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.TestTools;
using UnityEngine.UI;

namespace Brarorix.Tests.Global
{
    /// <summary>The way from the menu into a mission: scenes, loading screen, view switch, time, light, quality, effects.</summary>
    public class SceneJobTests : GameTest
    {
        /// <summary>
        /// Has no members. The time test uses separate instances as separate pausers and reducers.
        /// </summary>
        private class Changer : ITimeScaleChanger
        {
        }

        /// <summary>A serialized field's object: the scene builds it as a child named after the field.</summary>
        private static T Child<T>(Component owner, string field) where T : Component
        {
            // Without a slash, Find searches direct children only. A missing child makes Find
            // return null and the GetComponent call throw, so the test fails at the lookup.
            return owner.transform.Find(field).GetComponent<T>();
        }

        private static IEnumerator ContinueIntoTheGame()
        {
            Bean<MainUIView>().ContinueGameButtonClick();
            // The city becomes active only after the mission has loaded it beside itself, so
            // callers can check both scenes once this returns.
            yield return Until(() => SceneManager.GetActiveScene().name == "SkyscraperCity");
        }

        [UnityTest]
        public IEnumerator Continue_loads_the_mission_alone_then_the_location_beside_it_as_the_active_scene()
        {
            yield return StartGame();
            var loader = Bean<ILoadSceneManager>();
            var loads = new List<string>();
            // Records the name together with the load mode, so the order and the Single/Additive
            // split are asserted at once.
            loader.AddListener<LoadSceneEvent>(e => loads.Add(e.Scene.name + " " + e.LoadMode), EventContextType.Global);

            yield return ContinueIntoTheGame();
            // The mission loads first in Single mode, which unloads Menu. Its city follows
            // additively, giving "TutorialMission Single" then "SkyscraperCity Additive".
            CollectionAssert.AreEqual(new[] { "TutorialMission Single", "SkyscraperCity Additive" }, loads);
            Assert.IsFalse(SceneManager.GetSceneByName("Menu").isLoaded);
            Assert.IsTrue(SceneManager.GetSceneByName("TutorialMission").isLoaded);
            // An unknown scene name throws from LoadScene itself, not later during loading.
            Assert.Throws<Exception>(() => loader.LoadScene("Nowhere"));
        }

        [UnityTest]
        public IEnumerator A_new_game_mode_swaps_the_mission_and_brings_the_location_back_and_repeats_load_nothing()
        {
            yield return StartGame();
            yield return ContinueIntoTheGame();
            var loader = Bean<ILoadSceneManager>();
            var modes = Bean<IGameModeManager>();
            var loads = new List<string>();
            loader.AddListener<LoadSceneEvent>(e => loads.Add(e.Scene.name), EventContextType.Global);

            // The tutorial is running, so asking for GlobalGame swaps the mission. Mission0 loads
            // in Single mode, and the city it unloads is loaded again.
            modes.RunGameMode(GameModeType.GlobalGame);
            // Waits both for the two load events and for the city to be active again.
            yield return Until(() => loads.Count == 2 && SceneManager.GetActiveScene().name == "SkyscraperCity");
            CollectionAssert.AreEqual(new[] { "Mission0", "SkyscraperCity" }, loads);
            Assert.IsFalse(SceneManager.GetSceneByName("TutorialMission").isLoaded);
            Assert.IsTrue(loader.IsMissionSceneLoaded("Mission0") && loader.IsLocationSceneLoaded("SkyscraperCity"));

            // Asking again for the current mode, or loading a mission that is already loaded, must
            // raise no load event. Five frames give any load time to start.
            modes.RunGameMode(GameModeType.GlobalGame);
            loader.LoadScene("Mission0");
            yield return Frames(5);
            Assert.AreEqual(2, loads.Count);
        }

        [UnityTest]
        public IEnumerator The_loading_screen_starts_at_two_percent_with_a_translated_hint_and_climbs_to_at_most_99()
        {
            yield return StartGame();
            var view = Bean<LoadingView>();
            var slider = Child<Slider>(view, "loadingSlder");

            Bean<MainUIView>().ContinueGameButtonClick();
            Assert.IsTrue(view.gameObject.activeSelf);
            // The screen opens within the click call itself and shows 2% before any frame passes.
            Assert.AreEqual("2%", Child<Text>(view, "loadingPercentText").text);
            // The shown hint must equal one of the three translated hint keys, and none of those
            // translations may be empty.
            var hints = new[] { "Hint1", "Hint2", "Hint3" }.Select(Bean<ILocalizationManager>().Translate).ToList();
            CollectionAssert.DoesNotContain(hints, "");
            CollectionAssert.Contains(hints, Child<Text>(view, "hintText").text);

            // The mission closes the screen at 100% once its city is loaded; opened again, the
            // screen climbs on its own and stops short of 100.
            yield return Until(() => !view.gameObject.activeSelf);
            // The mission fills the bar to exactly 100 before closing the screen.
            Assert.AreEqual(100f, slider.value);
            // Reopened with no load behind it, the bar moves only by its own climb.
            view.Open();
            yield return Seconds(10f);
            // Ten seconds in, the climb has started but has not yet reached its cap.
            Assert.That(slider.value, Is.GreaterThan(2f).And.LessThan(99f));
            yield return Seconds(25f);
            // Thirty-five seconds after reopening, the bar sits at exactly 99 and the text matches
            // the value.
            Assert.AreEqual(99f, slider.value);
            Assert.AreEqual("99%", Child<Text>(view, "loadingPercentText").text);
        }

        [UnityTest]
        public IEnumerator Continue_resumes_time_and_hides_the_menu_and_the_pause_menu_reverses_it()
        {
            yield return StartGame();
            var canvas = Bean<ICanvasManager>();
            var events = new List<string>();
            // Both pause events go into one list so their order can be checked.
            canvas.AddListener<PauseDeactivateEvent>(e => events.Add("deactivate"), EventContextType.Global);
            canvas.AddListener<PauseActivateEvent>(e => events.Add("activate"), EventContextType.Global);
            var menu = Bean<MainUIView>().gameObject;
            var toolbar = Bean<MenuToolbarView>().gameObject;

            yield return ContinueIntoTheGame();
            Assert.AreEqual(1f, Time.timeScale);
            Assert.IsFalse(menu.activeSelf || toolbar.activeSelf);
            CollectionAssert.AreEqual(new[] { "deactivate" }, events);

            canvas.OpenGlobalView(GlobalView.Menu);
            // Opening the menu pauses within the same call, with no frame waited: time scale 0,
            // both panels shown, and activate raised after deactivate.
            Assert.AreEqual(0f, Time.timeScale);
            Assert.IsTrue(menu.activeSelf && toolbar.activeSelf);
            CollectionAssert.AreEqual(new[] { "deactivate", "activate" }, events);
        }

        [UnityTest]
        public IEnumerator Time_runs_again_only_when_every_pauser_resumed_and_a_reduce_halves_it()
        {
            yield return StartGame();
            var manager = Bean<ITimeScaleManager>();
            // A dialog that holds its own pause, separate from the menu view's.
            var dialog = new Changer();
            yield return ContinueIntoTheGame();

            Bean<ICanvasManager>().OpenGlobalView(GlobalView.Menu);
            // Two pausers now hold time, the menu view and the dialog. Continue releases only the
            // menu's, so time stays at 0 until the dialog resumes as well.
            manager.Pause(dialog);
            Bean<MainUIView>().ContinueGameButtonClick();
            Assert.AreEqual(0f, Time.timeScale);
            Assert.IsTrue(manager.IsPause());
            manager.Resume(dialog);
            Assert.AreEqual(1f, Time.timeScale);
            Assert.IsFalse(manager.IsPause());

            // With no pause active, a reduce sets the time scale straight to 0.5.
            manager.ReduceTimeScale(dialog);
            Assert.AreEqual(0.5f, Time.timeScale);

            // A pause over the reduce holds the game, a reduce asked meanwhile too, and its resume
            // gives the reduced speed back.
            var menu = new Changer();
            manager.Pause(menu);
            // A second reducer does not stack with the first: after the resume the scale is 0.5,
            // not 0.25.
            manager.ReduceTimeScale(new Changer());
            Assert.AreEqual(0f, Time.timeScale);
            manager.Resume(menu);
            Assert.AreEqual(0.5f, Time.timeScale);
            Assert.IsFalse(manager.IsPause());
        }

        [UnityTest]
        public IEnumerator The_menu_light_shines_in_the_menu_and_the_locations_light_in_the_game()
        {
            yield return StartGame();
            // Passing true includes inactive objects, so the menu light is found whatever its
            // state. The first LightInstance found is taken as the menu light.
            var menuLight = UnityEngine.Object.FindObjectOfType<LightInstance>(true).gameObject;
            Assert.IsTrue(menuLight.activeSelf);

            yield return ContinueIntoTheGame();
            // The location's light is the Light under the scene's LocationLightsHelper, inactive
            // ones included.
            var sun = UnityEngine.Object.FindObjectOfType<LocationLightsHelper>().GetComponentInChildren<UnityEngine.Light>(true);
            Assert.IsTrue(sun.gameObject.activeSelf);
            Assert.IsFalse(menuLight.activeSelf);

            Bean<ICanvasManager>().OpenGlobalView(GlobalView.Menu);
            Assert.IsTrue(menuLight.activeSelf);
            // Going back to the menu switches the lights within the same call.
            Assert.IsFalse(sun.gameObject.activeSelf);
        }

        [UnityTest]
        public IEnumerator Choosing_low_quality_in_the_options_applies_it_tells_the_view_and_is_kept()
        {
            yield return StartGame();
            var quality = Bean<IQualityManager>();
            // On fresh preferences the starting quality is config index 1.
            Assert.AreEqual(1, quality.GetCurrentConfigIndex());
            Bean<MainUIView>().SettingsButtonClick();
            var view = Bean<OptionsUIView>();
            var banner = view.transform.Find("applySettingsWaitBanner").gameObject;

            // Setting the dropdown's value runs its change handler, which shows the wait banner at
            // once. The quality itself is applied later.
            Child<Dropdown>(view, "graphicQualityDropdown").value = 0;
            Assert.IsTrue(banner.activeSelf);
            // After half a second the index, the shader LOD and the hidden banner are checked
            // together.
            yield return Seconds(0.5f);
            Assert.AreEqual(0, quality.GetCurrentConfigIndex());
            Assert.AreEqual((int)Brarorix.Shaders.ShaderLOD.LOW, Shader.globalMaximumLOD);
            Assert.IsFalse(banner.activeSelf);

            yield return Restart();
            // The chosen index survives a restart, so it is read back from saved preferences.
            Assert.AreEqual(0, Bean<IQualityManager>().GetCurrentConfigIndex());
        }

        [UnityTest]
        public IEnumerator Quality_refuses_an_unknown_index_and_reselecting_the_current_one_changes_nothing()
        {
            yield return StartGame();
            var quality = Bean<IQualityManager>();
            int changes = 0;
            quality.AddListener<QualityManager.QualityChangeEvent>(e => changes++, EventContextType.Global);

            // Valid indexes run from 0 to GetConfigsCount() - 1. An index past either end throws
            // IndexOutOfRangeException.
            Assert.Throws<IndexOutOfRangeException>(() => quality.SetConfig(quality.GetConfigsCount()));
            Assert.Throws<IndexOutOfRangeException>(() => quality.SetConfig(-1));
            quality.SetConfig(1);
            // Setting index 1, which is already current, raises no change event and leaves the far
            // clip plane at 600.
            Assert.AreEqual(0, changes);
            Assert.AreEqual(1, quality.GetCurrentConfigIndex());
            Assert.AreEqual(600f, quality.GetMaxFarClipPlane());
        }

        [UnityTest]
        public IEnumerator PlayEffect_shows_a_pooled_effect_at_the_point_and_takes_it_back_after_its_life()
        {
            yield return StartGame();
            // Counting with inactive objects included gives the whole effect pool before anything
            // plays.
            int pooled = UnityEngine.Object.FindObjectsOfType<SimplePSController>(true).Length;
            var point = new Vector3(1f, 2f, 3f);

            Bean<IVFXManager>().PlayEffect(new SimplePointVFXParameters(VisualEffectType.ElectricSparks) { Position = point });
            // Without true only active controllers are found, so Single asserts that exactly one
            // effect is showing.
            var shown = UnityEngine.Object.FindObjectsOfType<SimplePSController>().Single();
            Assert.AreEqual(point, shown.transform.position);
            // The total stays the same, so the effect came from the pool and was not created.
            Assert.AreEqual(pooled, UnityEngine.Object.FindObjectsOfType<SimplePSController>(true).Length);

            // The effect lives about one second: it is still active at 0.9 s and back in the pool,
            // inactive, by 1.1 s.
            yield return Seconds(0.9f);
            Assert.IsTrue(shown.gameObject.activeSelf);
            yield return Seconds(0.2f);
            Assert.IsFalse(shown.gameObject.activeSelf);
        }

        [UnityTest]
        public IEnumerator Replaying_an_effect_moves_the_same_instance_and_restarts_its_life_and_unknown_ones_are_only_warned()
        {
            yield return StartGame();
            var vfx = Bean<IVFXManager>();
            var parameters = new SimplePointVFXParameters(VisualEffectType.ElectricSparks);
            vfx.PlayEffect(parameters);
            var shown = UnityEngine.Object.FindObjectsOfType<SimplePSController>().Single();

            // Replaying the same parameters 0.6 s in reuses the shown instance, moves it, and
            // restarts its life. At 1.2 s after the first play it is still active, past the 1.1 s
            // by which a single play ends.
            yield return Seconds(0.6f);
            parameters.Set(Vector3.one);
            vfx.PlayEffect(parameters);
            Assert.AreSame(shown, UnityEngine.Object.FindObjectsOfType<SimplePSController>().Single());
            Assert.AreEqual(Vector3.one, shown.transform.position);
            yield return Seconds(0.6f);
            Assert.IsTrue(shown.gameObject.activeSelf);

            // An unknown type only logs this warning and PlayEffect does not throw. Expect keeps
            // the logged warning from failing the test.
            LogAssert.Expect(LogType.Warning, "Effect of type \"Nothing\" wasn't found");
            vfx.PlayEffect(new SimplePointVFXParameters("Nothing"));
        }
    }
}
