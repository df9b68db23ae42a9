/*
 * Drives AmbientManager in a loaded test scene through mocked scene loading, database, executors,
 * sound manager and player. The executor mocks invoke their actions immediately on the calling
 * thread, so each ambient check finishes inside a single Update. The scene-load listener is
 * captured when AddListener is called and then invoked by hand. The test moves the mocked player
 * between positions and checks which sound was played or crossfaded after each move.
 * Time.timeScale 10 shortens the real wait, and each five-second scaled wait covers at least one
 * four-second check.
 */
using System;
using System.Collections;
using Brarorix.Injectro.Test.Integration;
using Brarorix.Top.Global.ExternalThreadExecuter;
using Brarorix.Top.Common.TestHelpers;
using Brarorix.Top.Common.Database;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Global.LoadScene;
using Brarorix.Top.Global.MainThread;
using Brarorix.Top.Global.Sound;
using Brarorix.Top.Mission.Player;
using NSubstitute;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.TestTools;
using Assert = UnityEngine.Assertions.Assert;

namespace Brarorix.Top.Mission.Ambient.Test
{
    public class AmbientManagerTest : BaseLoadSceneForTest
    {
        protected override string SceneName => "AmbientManagerTestScene";

        private AmbientTestStaff staff;
        /// <summary>
        /// Filled by the AddListener mock, so the test can raise the location load itself.
        /// </summary>
        private Action<SceneEventParametrs> sceneLoadAction;
        /// <summary>
        /// The player mock reads this field on every call, so assigning it moves the player.
        /// </summary>
        private Vector3 playerPos = Vector3.zero;
        
        [UnityTest]
        public IEnumerator AmbientManager_works()
        {
            DoMocks();
            yield return LoadScene();

            Time.timeScale = 10.0f;
            staff = FindObjectOfType<AmbientTestStaff>();
            
            ISoundManager soundManager = context.GetBean<ISoundManager>();

            // A Location scene type is required to get past OnSceneLoad's scene-type check.
            sceneLoadAction(new SceneEventParametrs{SceneContainer = new SceneContainer{SceneName = "testLocation", SceneType = SceneType.Location}});
            yield return new WaitForSeconds(0.1f);

            // No sound has played yet, so the first choice has to go through Play rather than
            // CrossfadeTo.
            soundManager.Received(1).Play("point1", 1);

            playerPos = new Vector3(1, 0, 0);

            yield return new WaitForSeconds(5);
            soundManager.Received(1).CrossfadeTo(Arg.Any<int>(), "point2", Arg.Any<float>());
            
            // This position is expected to lie inside a box, which takes precedence over point
            // sounds.
            playerPos = new Vector3(0, 1.5f, 0);
            
            yield return new WaitForSeconds(5);
            soundManager.Received(1).CrossfadeTo(Arg.Any<int>(), "bound", Arg.Any<float>());
            
            playerPos = new Vector3(-1, 0, 0);
            
            yield return new WaitForSeconds(5);
            soundManager.Received(1).CrossfadeTo(Arg.Any<int>(), "point3", Arg.Any<float>());

            Time.timeScale = 1.0f;
        }

        [TearDown]
        public void TearDown()
        {
            Time.timeScale = 1.0f;
        }

        void DoMocks()
        {
            ILoadSceneManager loadSceneManagerMock = TestUtils.Mock<ILoadSceneManager>();
            // Grabs the handler argument that AmbientManager passes to AddListener.
            loadSceneManagerMock.When(manager => manager.AddListener<LoadSceneEvent>(Arg.Any<Action<SceneEventParametrs>>(), Arg.Any<EventContextType>())).Do(info =>
            {
                sceneLoadAction = (Action<SceneEventParametrs>) info[0];
            });
            loadSceneManagerMock.GetCurrentLocationName().Returns("testLocation");
            ISoundManager soundManagerMock = TestUtils.Mock<ISoundManager>();
            IDatabaseManager databaseManager = TestUtils.Mock<IDatabaseManager>();
            IExternalThreadExecuter externalThreadExecuter = TestUtils.Mock<IExternalThreadExecuter>();
            // Invokes the worker action synchronously with null; UpdateAmbient's action never
            // reads its argument.
            externalThreadExecuter.When(e => e.Run(Arg.Any<Action<ExternalThreadExecuter.ExecuteInfo>>(), EventContextType.Scene))
                .Do(info => ((Action<ExternalThreadExecuter.ExecuteInfo>) info[0]).Invoke(null));
            IMainThreadExecutor mainThreadExecutor = TestUtils.Mock<IMainThreadExecutor>();
            mainThreadExecutor.When(e => e.Run(Arg.Any<Action>(), EventContextType.Scene))
                .Do(info => ((Action) info[0])());
            // A callback is used so that staff is read at call time, because it is only assigned
            // after LoadScene, which runs after DoMocks.
            databaseManager.GetInfo<LocationAmbient>("testLocation").Returns(info => staff.Database.GetInfo("testLocation"));
            IPlayerManager playerManager = TestUtils.Mock<IPlayerManager>();
            playerManager.GetPlayerPosition().Returns(info => playerPos);
        }
    }
}
