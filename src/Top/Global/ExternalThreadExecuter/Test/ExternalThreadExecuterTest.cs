/*
 * Play-mode integration tests for ExternalThreadExecuter. Each loads a test scene, obtains the
 * executor from the injection context, and uses real-time waits to let the background thread act
 * before asserting. Two tests replace ILoadSceneManager with a substitute that captures the unload
 * listener, so a scene switch can be fired by hand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Injectro.Test.Integration;
using Brarorix.Top.Common.TestHelpers;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Global.LoadScene;
using NSubstitute;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.TestTools;

namespace Brarorix.Top.Global.ExternalThreadExecuter.Test
{
    public class ExternalThreadExecuterTest : BaseLoadSceneForTest
    {
        protected override string SceneName { get => "ExternalThreadExecuterTestScene"; }

        [UnityTest]
        public IEnumerator Call_parallel_thread_recieved()
        {
            yield return LoadScene();

            // Written from the worker thread and read on the main thread after a one-second wait.
            Vector3 vl = Vector3.zero;
            ExternalThreadCall(info => {
                vl = Vector3.right;
            });

            yield return new WaitForSeconds(1);

            Assert.That(vl, Is.EqualTo(Vector3.right));
        }

        [UnityTest]
        public IEnumerator Comparison_effects_of_calculations_on_main_thread()
        {
            yield return LoadScene();

            // The highest frame-to-frame gap seen in each phase. The test expects doing the work
            // on the main thread to produce a larger stall than queuing it to the executor.
            float freezeTimeCalculationsInExternalThread = 0f;
            float freezeTimeCalculationsInMainThread = 0f;
            bool isCalculationEnded = false;

            var time = DateTime.Now;
            var deltaTime = 0f;
            for (int i = 0; i < 10; i++)
            {
                if (i == 2)
                {
                    ProcessLoad();
                }

                if (freezeTimeCalculationsInMainThread < deltaTime)
                {
                    freezeTimeCalculationsInMainThread = deltaTime;
                }

                yield return new WaitForEndOfFrame();
                // Takes the Milliseconds component of the elapsed TimeSpan since the previous
                // frame, measured after WaitForEndOfFrame.
                deltaTime = DateTime.Now.Subtract(time).Milliseconds;
                time = DateTime.Now; 
            }

            yield return new WaitForEndOfFrame();

            time = DateTime.Now;
            deltaTime = 0f;
            for (int i = 0; i < 10; i++)
            {
                if (i == 2)
                {
                    // Scheduled on the third frame, like the main-thread run, so the two
                    // measurements line up.
                    ExternalThreadCall(info => { 
                        ProcessLoad();
                        isCalculationEnded = true;
                    });
                }

                if (freezeTimeCalculationsInExternalThread < deltaTime)
                {
                    freezeTimeCalculationsInExternalThread = deltaTime;
                }

                yield return new WaitForEndOfFrame();
                deltaTime = DateTime.Now.Subtract(time).Milliseconds;
                time = DateTime.Now;
            }

            yield return new WaitForSeconds(1);

            // Checks that the background work finished within the trailing one-second wait.
            Assert.IsTrue(isCalculationEnded);
            Assert.Greater(freezeTimeCalculationsInMainThread, freezeTimeCalculationsInExternalThread);
        }

        [UnityTest]
        public IEnumerator Stop_run_external_thread()
        {
            yield return LoadScene();

            int i = 0;
            bool isWork = false;
            IExternalThreadExecuter externalThreadExecuter = context.GetBean<IExternalThreadExecuter>();
            externalThreadExecuter.Run(info => isWork = true);

            yield return new WaitForSeconds(1);

            Assert.IsTrue(isWork);

            // Each task sleeps 1.5 s. After the 1 s wait below, the first is running and two are
            // still queued.
            for (int k = 0; k < 3; k++)
            {
                externalThreadExecuter.Run(info=> {
                    System.Threading.Thread.Sleep(1500);
                    i += 1;
                });
            }

            yield return new WaitForSeconds(1);

            // Removes the two queued tasks. The running one still completes, so i ends at 1.
            externalThreadExecuter.StopAll();

            yield return new WaitForSeconds(4f);

            Assert.That(i, Is.EqualTo(1));

            isWork = false;
            // Checks that the executor still accepts work after StopAll, and that the removed
            // tasks never run.
            externalThreadExecuter.Run(info => isWork = true);
            yield return new WaitForSeconds(3);

            Assert.That(i, Is.EqualTo(1));
            Assert.IsTrue(isWork);

            yield return null;
        }

        [UnityTest]
        public IEnumerator Remove_local_tasks_on_scene_switch()
        {
            var loadSceneManager = Substitute.For<ILoadSceneManager>();
            var unloadSceneActions = new List<Action<SceneEventParametrs>>();
            // WhenForAnyArgs ignores the listed arguments, so the capture also catches the
            // Global-context registration that the executor makes.
            loadSceneManager.WhenForAnyArgs(manager => manager.AddListener<UnloadSceneEvent>(Arg.Any<Action<SceneEventParametrs>>(), EventContextType.Scene)).Do(info => {
                unloadSceneActions.Add(info.Arg<Action<SceneEventParametrs>>());
            });
            Mocks.Add<ILoadSceneManager>(loadSceneManager);

            yield return LoadScene();

            IList<string> result = new List<string>();
            IExternalThreadExecuter externalThreadExecuter = context.GetBean<IExternalThreadExecuter>();
            // After 0.1 s this task is already running, so the scene switch below cannot remove
            // it.
            externalThreadExecuter.Run(info => {
                System.Threading.Thread.Sleep(300);
                result.Add("0");
            }, EventContextType.Scene);

            yield return new WaitForSeconds(0.1f);

            externalThreadExecuter.Run(info => {
                result.Add("1");
            }, EventContextType.Scene);

            externalThreadExecuter.Run(info => {
                result.Add("2");
            }, EventContextType.Global);

            externalThreadExecuter.Run(info => {
                result.Add("3");
            }, EventContextType.Scene);

            // Simulates an unload: the Scene tasks "1" and "3" are dropped, and only the Global
            // task "2" runs after "0".
            unloadSceneActions.ForEach(action => action(new SceneEventParametrs { }));

            yield return new WaitForSeconds(1);

            Assert.That(result.Count, Is.EqualTo(2));
            Assert.That(result[0], Is.EqualTo("0"));
            Assert.That(result[1], Is.EqualTo("2"));
        }

        [UnityTest]
        public IEnumerator Scene_changed()
        {
            var loadSceneManager = Substitute.For<ILoadSceneManager>();
            var unloadSceneActions = new List<Action<SceneEventParametrs>>();
            loadSceneManager.WhenForAnyArgs(manager => manager.AddListener<UnloadSceneEvent>(Arg.Any<Action<SceneEventParametrs>>(), EventContextType.Scene)).Do(info => {
                unloadSceneActions.Add(info.Arg<Action<SceneEventParametrs>>());
            });
            Mocks.Add<ILoadSceneManager>(loadSceneManager);

            yield return LoadScene();

            IExternalThreadExecuter externalThreadExecuter = context.GetBean<IExternalThreadExecuter>();
            bool isSceneChanged = false;
            externalThreadExecuter.Run(info => {
                // The first read happens right after the flag is reset for this action, so it is
                // false. The read after the 500 ms sleep happens after the unload fired below, so
                // it is true.
                isSceneChanged = info.IsSceneChanged();
                System.Threading.Thread.Sleep(500);
                isSceneChanged = info.IsSceneChanged();
            }, EventContextType.Scene);

            // Waits only one frame, which is well inside the 500 ms sleep, so the assertion sees
            // the value from the first read.
            yield return null;

            Assert.IsFalse(isSceneChanged);

            unloadSceneActions.ForEach(action => action(new SceneEventParametrs { }));
            yield return new WaitForSecondsRealtime(1f);

            Assert.IsTrue(isSceneChanged);
        }

        /// <summary>
        /// Uses the default Scene context.
        /// </summary>
        private void ExternalThreadCall(Action<ExternalThreadExecuter.ExecuteInfo> action)
        {
            context.GetBean<IExternalThreadExecuter>().Run(action);
        }       

        /// <summary>
        /// About 10,000 × 9,999 integer multiplications used as a CPU-heavy workload. The result is
        /// not used.
        /// </summary>
        private void ProcessLoad()
        {
            int x = 1;
            const int length = 10000;
            for (int i = 0; i < length; i++)
            {
                x = 1;
                for (int j = 1; j < length; j++)
                {
                    x *= j;
                }
            }
        }
    }
}
