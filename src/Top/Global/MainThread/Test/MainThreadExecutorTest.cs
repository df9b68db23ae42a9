/*
 * Play-mode tests for IMainThreadExecutor in the "MainThreadExecutorTestScene" scene. One test
 * queues a call from a worker thread and, after a wait, checks that the substitute preference
 * manager received it. The other captures the handler registered for UnloadSceneEvent on a
 * substitute scene manager and fires it by hand while actions are pending. It then checks that a
 * pending scene-context action is dropped while a pending global one still runs.
 */
using System.Collections;
using System.Threading;
using Brarorix.Injectro.Core;
using Brarorix.Injectro.Test.Integration;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.TestHelpers;
using Brarorix.Top.Global.LoadScene;
using Brarorix.Top.Global.Preference;
using NSubstitute;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.TestTools;

namespace Brarorix.Top.Global.MainThread.Test
{
    public class MainThreadExecutorTest : BaseLoadSceneForTest
    {
        protected override string SceneName => "MainThreadExecutorTestScene";

        [UnityTest]
        public IEnumerator Call_from_parallel_thread_recieved()
        {
            yield return LoadScene();

            var preferenceManager = TestUtils.Mock<IPreferenceManager>();
            // A direct call, counted later together with the one made through the executor.
            preferenceManager.SaveValue("intValue", 10);
            preferenceManager.Received().SaveValue("intValue", 10);

            //call func after thread start
            new Thread(MainThreadSaveCall).Start(preferenceManager);
            // Gives the main thread time to run the action queued by the worker thread.
            yield return new WaitForSeconds(1);

            preferenceManager.Received().SaveValue("stringValue2", "test2");
            // Two calls with any arguments: the direct one above and the one from the worker
            // thread's action.
            preferenceManager.ReceivedWithAnyArgs(2).SaveValue("", new object());
            yield return null;
        }

        [UnityTest]
        public IEnumerator Not_Run_Scene_Actions()
        {
            var loadSceneManager = Substitute.For<ILoadSceneManager>();

            System.Action<SceneEventParametrs> UnloadSceneHandler = null;
            loadSceneManager.When(manager => manager.AddListener<UnloadSceneEvent>(Arg.Any<System.Action<SceneEventParametrs>>(), Arg.Any<EventContextType>()))
                .Do(info =>
                    {
                        // info[0] is the first argument of AddListener, the unload handler, kept
                        // so the test can fire an unload itself.
                        UnloadSceneHandler = info[0] as System.Action<SceneEventParametrs>;
                    }
                );

            Mocks.Add<ILoadSceneManager>(loadSceneManager);
            yield return LoadScene();

            var mainThreadExecutor = context.GetBean<IMainThreadExecutor>();

            var sceneBool = false;
            var globalBool = false;

            var sceneAction = new System.Action(() =>
            {
                sceneBool = true;
            });
            var globalAction = new System.Action(() =>
            {
                globalBool = true;
            });

            mainThreadExecutor.Run(sceneAction, EventContextType.Scene);
            mainThreadExecutor.Run(globalAction, EventContextType.Global);

            yield return new WaitForSeconds(0.2f);

            // Both actions ran within the 0.2 s wait.
            Assert.That(sceneBool, Is.True);
            Assert.That(globalBool, Is.True);

            // The new actions reset the flags, so a flag still true afterwards means its action
            // never ran.
            sceneAction = new System.Action(() =>
            {
                sceneBool = false;
            });

            globalAction = new System.Action(() =>
            {
                globalBool = false;
            });

            mainThreadExecutor.Run(sceneAction, EventContextType.Scene);
            mainThreadExecutor.Run(globalAction, EventContextType.Global);

            // Fired while both new actions are still queued, before the next wait lets the
            // executor run them.
            UnloadSceneHandler.Invoke(new SceneEventParametrs());
            yield return new WaitForSeconds(0.2f);

            // The scene flag stays true because the queued scene action was discarded on unload,
            // while the global action ran and cleared its flag.
            Assert.That(sceneBool, Is.True);
            Assert.That(globalBool, Is.False);
        }

        private void MainThreadSaveCall(object manager)
        {
            var preferenceManager = (IPreferenceManager)manager;

            // Runs on the worker thread, so the save reaches the substitute only through the
            // executor.
            context.GetBean<IMainThreadExecutor>().Run(new System.Action(() =>
            {
                preferenceManager.SaveValue("stringValue2", "test2");
            }));
        }
    }
}
