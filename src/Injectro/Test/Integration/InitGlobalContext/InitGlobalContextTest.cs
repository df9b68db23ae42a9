/*
 * Loads a scene that has its own local context and checks that it loads. It then additively loads
 * the global context scene whose name that context reports and checks that this load also
 * completes. InitableGlobalBean is a singleton that logs when it is resolved.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.TestTools;
using UnityEngine.SceneManagement;

using NUnit.Framework;
using Brarorix.Injectro.Core;

namespace Brarorix.Injectro.Test.Integration.InitGlobalContext
{
    [PostResolveDependency]
    [Singleton]
    public class InitableGlobalBean : MonoBehaviour, IInitableGlobalBean
    {
        public void PostResolved()
        {
            Debug.Log("InitableGlobalBean resolved");
        }
    }

    public class InitGlobalContextTest : BaseLoadSceneForTest
    {
        protected override string SceneName { get { return "LocalInitiatorTestScene"; } }

        [UnityTest]
        public IEnumerator Scene_with_local_context_loaded_correctly()
        {
            yield return LoadScene();
            yield return null;
        }

        [UnityTest]
        public IEnumerator SceneManager_sceneLoaded_event_is_clear()
        {
            yield return LoadScene();

            // The cast needs context to be a SceneContext; any other type throws
            // InvalidCastException and fails the test.
            var globalContextSceneName = ((SceneContext)context).GlobalContextSceneName;
            var op = SceneManager.LoadSceneAsync(globalContextSceneName, LoadSceneMode.Additive);

            // No assertion follows, so the test passes if the additive load finishes without an
            // exception or an unexpected error log.
            while (!op.isDone)
                yield return null;

            yield return null;
        }
    }
}
