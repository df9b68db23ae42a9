using System.Collections;
using Brarorix.Top.Global.GameMode;
using Brarorix.Top.Global.LoadScene;
using Brarorix.Top.Global.MainUIPanel;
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
            yield return Until(() => loader.IsLocationSceneLoaded("SkyscraperCity"));
            Assert.AreEqual(GameModeType.Tutorial, Bean<IGameModeManager>().CurrentGameMode());
            Assert.IsTrue(loader.IsMissionSceneLoaded("TutorialMission"));

            yield return Restart();
            Bean<MainUIView>().ContinueGameButtonClick();
            yield return Until(() => Bean<ILoadSceneManager>().IsLocationSceneLoaded("SkyscraperCity"));
            Assert.AreEqual(GameModeType.GlobalGame, Bean<IGameModeManager>().CurrentGameMode());
            Assert.AreEqual("SkyscraperCity", SceneManager.GetActiveScene().name);
        }
    }
}
