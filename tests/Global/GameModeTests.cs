/*
 * Checks which game mode the menu's continue button picks. On the first run it goes through the
 * tutorial, and after a restart it goes to the global game. A run started straight in a mission
 * stays in the global game, and continue then loads nothing. Tests wait on scene state through
 * Until, which fails after its frame limit, and reach managers through Bean once the global
 * context exists.
 */
using System.Collections;
using System.Collections.Generic;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Global.CanvasManager;
using Brarorix.Top.Global.GameMode;
using Brarorix.Top.Global.LoadScene;
using Brarorix.Top.Global.MainUIPanel;
using Brarorix.Top.Global.Preference;
using NUnit.Framework;
using UnityEngine.SceneManagement;
using UnityEngine.TestTools;

namespace Brarorix.Tests.Global
{
    public class GameModeTests : GameTest
    {
        [UnityTest]
        public IEnumerator Continue_runs_the_tutorial_first_then_the_global_game()
        {
            yield return StartGame();
            var loader = Bean<ILoadSceneManager>();

            Bean<MainUIView>().ContinueGameButtonClick();
            // The wait is on the city, so the mission check below runs only once both scenes are
            // up.
            yield return Until(() => loader.IsLocationSceneLoaded("SkyscraperCity"));
            Assert.AreEqual(GameModeType.Tutorial, Bean<IGameModeManager>().CurrentGameMode());
            Assert.IsTrue(loader.IsMissionSceneLoaded("TutorialMission"));

            // Restart does not clear preferences, since FreshPreferences runs only at set-up.
            // Whatever the first run saved survives, and the second continue picks the global
            // game.
            yield return Restart();
            Bean<MainUIView>().ContinueGameButtonClick();
            yield return Until(() => SceneManager.GetActiveScene().name == "SkyscraperCity");
            Assert.AreEqual(GameModeType.GlobalGame, Bean<IGameModeManager>().CurrentGameMode());
            Assert.IsTrue(Bean<ILoadSceneManager>().IsMissionSceneLoaded("Mission0"));
        }

        [UnityTest]
        public IEnumerator Starting_in_a_mission_adds_its_location_and_continue_then_picks_no_mode()
        {
            // Loads the mission scene directly instead of calling StartGame, so no continue has
            // run before these checks.
            yield return Load("Mission0");
            yield return Until(() => SceneManager.GetActiveScene().name == "SkyscraperCity");
            var loads = new List<string>();
            // The listener is added only after the city is active, so the list holds just the
            // loads caused by the later continue.
            Bean<ILoadSceneManager>().AddListener<LoadSceneEvent>(e => loads.Add(e.Scene.name), EventContextType.Global);
            Assert.AreEqual(GameModeType.GlobalGame, Bean<IGameModeManager>().CurrentGameMode());
            Assert.IsTrue(SceneManager.GetSceneByName("Mission0").isLoaded);
            Assert.IsFalse(Bean<MainUIView>().gameObject.activeSelf);

            Bean<ICanvasManager>().OpenGlobalView(GlobalView.Menu);
            Bean<MainUIView>().ContinueGameButtonClick();
            yield return Frames(5);
            CollectionAssert.IsEmpty(loads);
            // Continue here neither loads a scene nor marks the tutorial as passed.
            Assert.IsFalse(Bean<IPreferenceManager>().LoadValue("TutorialIsPassedKey", false));
        }
    }
}
