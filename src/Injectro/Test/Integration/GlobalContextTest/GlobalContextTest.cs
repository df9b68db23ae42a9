/*
 * Integration tests for the global context: two scenes are loaded in turn, then beans and
 * prototypes are resolved through the scene and global contexts and their injected fields are
 * checked. Lookups through the scene context are expected to reach global beans. Prototypes
 * created through either context must receive their dependencies, a global prototype must survive
 * a scene change, and the global context must be injected into beans. Each test calls LoadScenes
 * first, and the teardown destroys the root objects afterwards.
 */
using System.Collections;
using Brarorix.Injectro.Core;
using Brarorix.Injectro.Test;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.TestTools;
using NUnit.Framework;
using Brarorix.Injectro.Test.SingletonAnnotation;


namespace Brarorix.Injectro.Test.Integration.GlobalContextTest
{
    public class GlobalContextTest
    {
        private SceneContext  context;
        private GlobalContext globalContext;

        /// <summary>
        /// Each async load is polled once per frame until done, and the second load starts only
        /// after the first completes. The contexts are read afterwards, so they reflect the final
        /// loaded state.
        /// </summary>
        public IEnumerator LoadScenes()
        {
            var oper = SceneManager.LoadSceneAsync("GlobalContextTestScene");

            while (!oper.isDone)
            {
                yield return null;
            }

            oper = SceneManager.LoadSceneAsync("GlobalContextTestScene2");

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
            // Destroying each active root object clears what a test left behind, since children go
            // with their root. The null check skips objects that Unity already treats as
            // destroyed.
            var roots = Object.FindObjectsOfType<GameObject>();
            int i     = 0;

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
        public IEnumerator Resolve_global_beans_from_scene_context()
        {
            yield return LoadScenes();
            var globalBean        = context.GetBean<IGlobalBean>();
            var onSceneBean       = context.GetBean<IOnSceneBean>();
            // CreatePrototype builds a new instance, and the cast exposes injected fields that the
            // interface hides.
            var prototypeBean     = context.CreatePrototype<IPrototypeBean3>();
            var injectedprototype = (PrototypeBean3)prototypeBean;
            Assert.That(globalBean.DoWork(), Is.EqualTo("GlobalBean.DoWork"));
            Assert.That(((GlobalBean)globalBean).globalBean2, Is.Not.Null);
            // Assert.True on a MonoBehaviour uses Unity's bool conversion, which fails for a
            // destroyed object, while Is.Not.Null only checks the C# reference.
            Assert.True((MonoBehaviour)globalBean);
            Assert.True((MonoBehaviour)((GlobalBean)globalBean).globalBean2);
            Assert.That(onSceneBean, Is.Not.Null);
            // The cast gives access to the fields injected into the scene bean, including a bean
            // from another namespace.
            var injectedOnSceneBean = (OnSceneBean)onSceneBean;
            Assert.That(injectedOnSceneBean.insideBean, Is.Not.Null);
            Assert.That(injectedOnSceneBean.saBean,     Is.Not.Null);
            Assert.That(prototypeBean.DoWork(), Is.EqualTo("PrototypeBean3.DoWork"));
            Assert.That(injectedprototype.globalBean, Is.Not.Null);
            Assert.True((MonoBehaviour)injectedprototype.globalBean);
            Assert.That(injectedprototype.singletonBean, Is.Not.Null);
            yield return null;
        }

        [UnityTest]
        public IEnumerator Resolve_global_beans_from_global_context()
        {
            yield return LoadScenes();
            // A prototype created through the global context must get its global dependency
            // injected as well.
            var prototypeBean = globalContext.CreatePrototype<IGlobalPrototypeBean>();
            Assert.That(prototypeBean.DoWork(), Is.EqualTo("GlobalPrototypeBean.DoWork"));
            Assert.That(((GlobalPrototypeBean)prototypeBean).globalBean2, Is.Not.Null);
            yield return null;
        }

        [UnityTest]
        public IEnumerator Global_proto_exist_after_scene_change()
        {
            yield return LoadScenes();
            // A first prototype is created and discarded before the one that is kept and checked.
            globalContext.CreatePrototype<IGlobalPrototypeBean>();
            var globalPrototypeBean   = globalContext.CreatePrototype<IGlobalPrototypeBean>();
            var injectedprototypeBean = (GlobalPrototypeBean)globalPrototypeBean;
            Assert.That(injectedprototypeBean, Is.Not.Null);
            Assert.True(injectedprototypeBean);
            // LoadSceneAsync defaults to single mode, which unloads the test scenes. The kept
            // prototype must still pass Unity's bool check afterwards.
            var oper = SceneManager.LoadSceneAsync("Empty");

            while (!oper.isDone)
            {
                yield return null;
            }

            Assert.That(injectedprototypeBean, Is.Not.Null);
            Assert.True(injectedprototypeBean);
            yield return null;
        }

        [UnityTest]
        public IEnumerator Inejct_global_context_into_bean()
        {
            yield return LoadScenes();
            var prototypeBean = globalContext.CreatePrototype<IGlobalPrototypeBean>();
            // The injected context field must equal the GlobalContext instance that created the
            // prototype.
            Assert.That(((GlobalPrototypeBean)prototypeBean).context, Is.EqualTo(globalContext));
            Assert.That(prototypeBean.DoWork(), Is.EqualTo("GlobalPrototypeBean.DoWork"));
            Assert.That(((GlobalPrototypeBean)prototypeBean).globalBean2, Is.Not.Null);
            Assert.True((MonoBehaviour)((GlobalPrototypeBean)prototypeBean).globalBean2);
            yield return null;
        }
    }
}
