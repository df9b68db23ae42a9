/*
 * Checks in play mode that the main menu's continue button loads the TutorialMission scene with
 * the SkyscraperCity location, and that two seconds later the player is alive within 0.1 of the
 * mission's start point, on foot, with no unexpected log messages.
 */
using System.Collections;
using Brarorix.Injectro.Core;
using Brarorix.Top.Global.LoadScene;
using Brarorix.Top.Global.MainUIPanel;
using Brarorix.Top.Mission.Actor;
using Brarorix.Top.Mission.Player;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.TestTools;

namespace Brarorix.Tests.Mission
{
    public class MissionStartTests : GameTest
    {
        [UnityTest]
        public IEnumerator Continue_loads_the_mission_and_its_city_and_the_player_stands_in_it()
        {
            yield return StartGame();
            var loader = Bean<ILoadSceneManager>();

            Bean<MainUIView>().ContinueGameButtonClick();
            yield return Until(() => loader.IsLocationSceneLoaded("SkyscraperCity"));
            Assert.IsTrue(loader.IsMissionSceneLoaded("TutorialMission"));
            // The scene context must belong to the mission scene, because the player and actor
            // beans fetched below come from SceneContext.Instance.
            Assert.AreEqual("TutorialMission", SceneContext.Instance.gameObject.scene.name);

            yield return Seconds(2f);
            var player = SceneContext.Instance.GetBean<IPlayerManager>();
            Assert.IsTrue(player.IsAlive());
            // Distance to the start point is checked against 0 with a tolerance of 0.1, so small
            // settling after the spawn still passes.
            Assert.AreEqual(0f, Vector3.Distance(Player.MissionScene.PlayerStart, player.GetPlayerPosition()), 0.1f);
            Assert.IsFalse(SceneContext.Instance.GetBean<ICurrentActorProcessor>().IsCurrentActorHasVehicle(out _));
            Assert.IsTrue(SceneManager.GetSceneByName("SkyscraperCity").isLoaded);
            LogAssert.NoUnexpectedReceived();
        }
    }
}
