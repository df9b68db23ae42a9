/*
 * Loads two scenes one after the other, then checks that SceneBean is still post-resolved even
 * though it and GlobalBean each declare the other as a dependency. A teardown destroys the root
 * objects after each test.
 */
using System.Collections;
using Brarorix.Injectro.Core;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.TestTools;

namespace Brarorix.Injectro.Test.Dependency.GlobalBeanIgnore
{
    public class GlobalBeanIgnoreTest
    {
        private SceneContext  context;
        private GlobalContext globalContext;

        /// <summary>
        /// Each async load is polled once per frame until done, and the second starts only after
        /// the first. The contexts are cached only once both scenes are loaded.
        /// </summary>
        public IEnumerator LoadScenes()
        {
            var oper = SceneManager.LoadSceneAsync("GlobalBeanIgnoreTestScene1");

            while (!oper.isDone)
            {
                yield return null;
            }

            oper = SceneManager.LoadSceneAsync("GlobalBeanIgnoreTestScene2");

            while (!oper.isDone)
            {
                yield return null;
            }

            context       = SceneContext.Instance;
            globalContext = GlobalContext.Instance;
        }

        [TearDown]
        public void DestroyEveryObject()
        {
            // Unity's overloaded null check skips destroyed objects. Only root objects are
            // destroyed, and their children go with them.
            var roots = Object.FindObjectsOfType<GameObject>();
            int i = 0;

            foreach (var go in roots)
            {
                if (null != go && go.transform.parent == null)
                {
                    Object.DestroyImmediate(go);
                    i++;
                }
            }

            Debug.LogFormat("{0} objects destroyed", i);
        }

        [UnityTest]
        public IEnumerator Ignore_global_bean()
        {
            yield return LoadScenes();
            // The context field is set only inside LoadScenes, so the yield above must finish
            // before it is used.
            var sceneBean = context.GetBean<SceneBean>();
            Assert.IsTrue(sceneBean.Postresolved);
            yield return null;
        }
    }
}
