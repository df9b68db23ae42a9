/*
 * Base for the integration tests: a test yields LoadScene, which loads a scene by name and then
 * stores SceneContext.Instance in context. Subclasses override SceneName to choose the scene. A
 * test that reads context before LoadScene has finished finds it null. After each test a TearDown
 * sets the time scale back to normal and clears Mocks.
 */
using Brarorix.Injectro.Core;
using NUnit.Framework;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Brarorix.Injectro.Test.Integration
{
    public class BaseLoadSceneForTest
    {
        /// <summary>
        /// Filled only at the end of LoadScene, and then holds the context of the scene just
        /// loaded.
        /// </summary>
        protected InjectroContext context;

        /// <summary>
        /// Default scene for the parameterless LoadScene; every subclass shown returns
        /// "InjectroTest" instead.
        /// </summary>
        protected virtual string SceneName
        {
            get
            {
                return "TestScene";
            }
        }

        public IEnumerator LoadScene()
        {
            yield return LoadScene(SceneName, LoadSceneMode.Single);
        }

        public IEnumerator LoadScene(string sceneName, LoadSceneMode loadingMode = LoadSceneMode.Single)
        {
            // Single mode is the default, so the new scene replaces all open scenes.
            var sceneAsync = SceneManager.LoadSceneAsync(sceneName, loadingMode);
            // Waits one frame per pass until Unity reports the load as done.
            while (!sceneAsync.isDone)
            {
                yield return null;
            }
            // Read only after the load completes, so context belongs to the new scene.
            context = SceneContext.Instance;
        }


        /// <summary>
        /// Object queries and copies as a MonoBehaviour reaches them, for tests that call them
        /// unqualified.
        /// </summary>
        protected static T FindObjectOfType<T>() where T : Object { return Object.FindObjectOfType<T>(); }
        protected static T[] FindObjectsOfType<T>() where T : Object { return Object.FindObjectsOfType<T>(); }
        protected static T Instantiate<T>(T original) where T : Object { return Object.Instantiate(original); }
        protected static void Destroy(Object obj) { Object.Destroy(obj); }

        [TearDown]
        public void ClearMocks()
        {
            // A test may change Time.timeScale; it is set back to 1 so the next test runs at
            // normal speed.
            Time.timeScale = 1f;
            Mocks.ClearMocks();
        }
    }
}
