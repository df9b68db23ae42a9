using System;
using System.Collections;
using System.Linq;
using Brarorix.Injectro.Core;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Brarorix.Tests
{
    /// <summary>
    /// Base of the tests: the build's scenes are registered as the player registers them, a test
    /// loads a scene by name and runs frames, and every object is destroyed afterwards.
    /// </summary>
    public abstract class SceneTest
    {
        [SetUp]
        public void RegisterScenes()
        {
            Player.Scenes.Register();
            Injectro.InjectroTestScenes.Register();
        }

        protected static IEnumerator Load(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var operation = SceneManager.LoadSceneAsync(sceneName, mode);
            while (!operation.isDone)
            {
                yield return null;
            }
        }

        [TearDown]
        public void DestroyEverything()
        {
            foreach (var go in UnityEngine.Object.FindObjectsOfType<GameObject>(true).Where(g => g.transform.parent == null))
            {
                UnityEngine.Object.DestroyImmediate(go);
            }
            Mocks.ClearMocks();
            Time.timeScale = 1f;
        }
    }
}
