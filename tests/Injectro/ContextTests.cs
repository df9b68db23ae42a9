/*
 * Exercises SceneContext through scenes built in code: each test awaits Load of a scene name from
 * InjectroTestScenes, then reads beans through the static Context property, which follows the
 * context of the latest load. The tests check start-up order, detection of a dependency loop, the
 * lookup order from own object through masters, singletons, the global context and mocks,
 * prototype pooling and return, loss notices, the GlobalContext kept across loads, and mock-backed
 * test contexts. Where a test needs mocks, it adds them before Load, ahead of the scene's
 * start-up.
 */
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;
using Brarorix.Injectro.Core;
using Brarorix.Injectro.Test;
using Brarorix.Injectro.Test.Dependency;
using NSubstitute;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.TestTools;

namespace Brarorix.Tests.Injectro
{
    public class ContextTests : SceneTest
    {
        /// <summary>
        /// Expression-bodied, so it is read again on every access; after a second Load it reaches
        /// the new scene's context instead of the one from the earlier load.
        /// </summary>
        private static SceneContext Context => SceneContext.Instance;

        [UnityTest]
        public IEnumerator Start_up_registers_injects_post_resolves_in_order_then_activates()
        {
            yield return Load(InjectroTestScenes.Main);

            // TestBean comes from a singleton prefab and SingletonBeanWithInjects from the scanned
            // root that BuildMain creates.
            var testBean = Context.GetBean<TestBean>();
            var withInjects = Context.GetBean<SingletonBeanWithInjects>();
            // The injected field must hold the same instance the context hands out for
            // ITestBeanTwo.
            Assert.AreSame(Context.GetBean<ITestBeanTwo>(), testBean.attrBeanInject);
            Assert.AreSame(testBean, withInjects.TestBeanByInterface);
            // BuildMain adds a single TestBeanTwo in its presets, so the array and the collection
            // injections each expect one element.
            Assert.AreEqual(1, withInjects.TestBeanTwoArray.Length);
            Assert.AreEqual(1, withInjects.TestBeanTwoCollection.Count);
            // A count of 1 shows that PostResolved ran once during start-up.
            Assert.AreEqual(1, testBean.PostResolvedCount);
            // BuildMain builds preset and prefab objects inactive, so an active object here shows
            // that the context activated it after start-up.
            Assert.IsTrue(testBean.gameObject.activeSelf);
            Assert.IsTrue(((MonoBehaviour)Context.GetBean<ITestBeanTwo>()).gameObject.activeSelf);

            // Seven distinct entries match the seven types BeanA through BeanG on the scanned
            // root.
            var calls = Context.GetBean<CallOrder>().Calls;
            Assert.AreEqual(7, calls.Distinct().Count());
            // A greater index means a later call: BeanA comes after BeanB, BeanB after BeanG, and
            // BeanC after BeanE.
            Assert.Greater(calls.IndexOf(typeof(BeanA)), calls.IndexOf(typeof(BeanB)));
            Assert.Greater(calls.IndexOf(typeof(BeanB)), calls.IndexOf(typeof(BeanG)));
            Assert.Greater(calls.IndexOf(typeof(BeanC)), calls.IndexOf(typeof(BeanE)));

            // InkoveOrderBean throws from Start when PostResolved did not come first.
            yield return null;
            // The extra frame gives Start a chance to run; a startInvoke of 1 shows that Start ran
            // once.
            Assert.AreEqual(1, Context.GetBean<InkoveOrderBean>().startInvoke);
        }

        [UnityTest]
        public IEnumerator A_declared_dependency_loop_throws()
        {
            // The expectation must be set before the load that logs it. Singleline lets .* span a
            // multi-line message, and the anchor requires the message to begin with the
            // InjectroException type name.
            LogAssert.Expect(LogType.Exception, new Regex("^InjectroException: .*Dependencies loop found", RegexOptions.Singleline));
            yield return Load(InjectroTestScenes.Loop);
        }

        [UnityTest]
        public IEnumerator Lookup_goes_own_object_masters_singletons_global_then_mocks()
        {
            var mock = Substitute.For<ICollectionInject>();
            // The substitute is registered before the load and is expected as the last link of the
            // lookup chain.
            Mocks.Add<ICollectionInject>(mock);
            yield return Load(InjectroTestScenes.Main);

            var singleton = Context.GetBean<CollectionInjectBean>();
            var proto = Context.CreatePrototype<CollectionInjectProto>(singleton);
            // This builds a chain in which singleton is the master of proto and proto is the
            // master of slave.
            var slave = Context.CreatePrototype<CollectionInjectSlave>(proto);
            // The array injection on slave expects matches nearest first: the slave itself, its
            // master, that master's master, then the mock.
            CollectionAssert.AreEqual(new[] { slave, proto, singleton, mock }, slave.arrayBeans);
            Assert.AreSame(slave, slave.self);
            // IGlobalBean2 exists only in the global context, so a lookup started from slave must
            // return the global instance.
            Assert.AreSame(GlobalContext.Instance.GetBean<IGlobalBean2>(), Context.GetBean<IGlobalBean2>(slave));
            // FarBean started from the singleton is expected to reach the slave that sits two
            // masters below it.
            Assert.AreSame(slave, Context.FarBean<CollectionInjectSlave>(singleton));
            // Main's context is built with IsTestContext false, and this test registers no
            // IMockedBean mock, so the lookup must throw.
            Assert.Throws<NoSuchBeanException>(() => Context.GetBean<IMockedBean>());
        }

        [UnityTest]
        public IEnumerator Unknown_prototypes_and_copies_as_prefabs_are_refused()
        {
            yield return Load(InjectroTestScenes.Main);

            // TestBean is registered as a singleton prefab and not as a prototype, so both calls
            // are refused.
            Assert.Throws<NoSuchBeanException>(() => Context.CreatePrototype<TestBean>());
            Assert.Throws<NoSuchBeanException>(() => Context.FarBean<TestBean>());
            var copy = Object.Instantiate(Resources.Load<GameObject>("InjectroTest/ProtoSlave3"));
            // The argument is an instantiated copy of the resource rather than the prefab object
            // itself, and initialising a pool from it must throw.
            Assert.Throws<InjectroException>(() => Context.InitPoolingPrefab(copy));
        }

        [UnityTest]
        public IEnumerator Prototypes_come_from_a_pool_that_grows_up_to_its_maximum()
        {
            yield return Load(InjectroTestScenes.Main);
            var prefab = Resources.Load<GameObject>("InjectroTest/ProtoSlave3");

            var first = Context.CreatePrototypeFromPrefab<SlaveBean3>(prefab);
            var config = Context.GetConfig(prefab);
            // The first request sets up the pool; it reports InitialCount 2 while its Wrapper
            // holds one child after one object has been handed out.
            Assert.AreEqual(2, config.InitialCount);
            Assert.AreEqual(1, config.Wrapper.transform.childCount);
            // With a maximum of 3, the two initial objects plus one grown object can be handed
            // out, and the fourth request returns null.
            config.MaximumCount = 3;

            var second = Context.CreatePrototypeFromPrefab<SlaveBean3>(prefab);
            var third = Context.CreatePrototypeFromPrefab<SlaveBean3>(prefab);
            Assert.IsNull(Context.CreatePrototypeFromPrefab<SlaveBean3>(prefab));
            Assert.AreEqual(3, new[] { first, second, third }.Distinct().Count());
            // The grown third object must be active and work like the pooled ones.
            Assert.IsTrue(third.isActiveAndEnabled);
            Assert.AreEqual("SlaveBean3.DoWork", third.DoWork());
        }

        [UnityTest]
        public IEnumerator Return_pre_returns_returns_slaves_runs_events_deactivates_and_clears()
        {
            yield return Load(InjectroTestScenes.Main);
            var proto = Context.CreatePrototype<PrototypeBean>(Context.GetBean<TestBean>());
            var slave = Context.CreatePrototype<SlaveBean>(proto);
            var events = 0;
            // The handler adds 1 if it runs while HierarchyBean is still set and 100 otherwise, so
            // events == 1 shows that before-return events fire before references are cleared.
            Assert.IsTrue(Context.AddBeforeReturnEvent(proto, (go, bean) => events += proto.HierarchyBean != null ? 1 : 100));

            // Returning the master also deactivates its slave and clears the injected references
            // on both.
            Assert.IsTrue(Context.ReturnBean(proto));
            Assert.AreEqual(1, proto.PreReturnedInvokeCount);
            Assert.AreEqual(1, events);
            Assert.IsFalse(proto.gameObject.activeSelf);
            Assert.IsFalse(slave.gameObject.activeSelf);
            Assert.IsNull(proto.HierarchyBean);
            Assert.IsNull(slave.context);
            // A second return of an object that is already returned reports false.
            Assert.IsFalse(Context.ReturnBean(proto));

            // A slave returned alone leaves its master, so the same pooled object can serve it again.
            var master = Context.CreatePrototype<PrototypeBean>(Context.GetBean<TestBean>());
            var alone = Context.CreatePrototype<SlaveBean>(master);
            Assert.IsTrue(Context.ReturnBean(alone));
            Assert.AreSame(alone, Context.CreatePrototype<SlaveBean>(master));
            Assert.IsTrue(Context.ReturnBean(master));
            // TestBean is a singleton, so a delayed return of it is refused.
            Assert.IsFalse(Context.ReturnBeanWithDelay(Context.GetBean<TestBean>(), 0.1f));

            var again = Context.CreatePrototype<PrototypeBean>(Context.GetBean<TestBean>());
            // A delayed return reports true at once, yet the object stays active until the 0.1 s
            // delay passes; the 0.2 s wait covers it.
            Assert.IsTrue(Context.ReturnBeanWithDelay(again, 0.1f));
            Assert.IsTrue(again.gameObject.activeSelf);
            yield return new WaitForSeconds(0.2f);
            Assert.IsFalse(again.gameObject.activeSelf);
        }

        [UnityTest]
        public IEnumerator Loss_notice_comes_once_when_the_watched_object_is_returned()
        {
            yield return Load(InjectroTestScenes.Main);
            var watcher = Context.GetBean<TestBean>();
            var proto = Context.CreatePrototype<PrototypeBean>(watcher);
            var slave = Context.CreatePrototype<SlaveBean>(proto);

            // The watcher asks to be told when slave is lost. Returning proto takes slave with it
            // and fires the notice; returning a later prototype must not fire it again, which
            // leaves a count of 1.
            Context.MakeBeanKnowALoss(watcher, slave);
            Context.ReturnBean(proto);
            Context.ReturnBean(Context.CreatePrototype<PrototypeBean>(watcher));
            Assert.AreEqual(1, watcher.KnowALossCall);
        }

        [UnityTest]
        public IEnumerator Scene_beans_resolve_global_beans_and_the_global_context_survives_a_load()
        {
            yield return Load(InjectroTestScenes.Main);
            var global = GlobalContext.Instance;
            var globalBean = (GlobalBean)global.GetBean<IGlobalBean>();
            Assert.AreSame(global.GetBean<IGlobalBean2>(), Context.GetBean<SingletonBean>().globalBean2);
            var globalPrototype = (GlobalPrototypeBean)global.CreatePrototype<IGlobalPrototypeBean>();
            // A prototype created by the global context holds that context as its context.
            Assert.AreSame(global, globalPrototype.context);

            // Empty builds only a SceneContext tied to the Global scene, so the old GlobalContext
            // and its objects are expected to outlive this load.
            yield return Load(InjectroTestScenes.Empty);
            Assert.AreSame(global, GlobalContext.Instance);
            // Unity's bool conversion is false for destroyed objects, so this checks that the load
            // destroyed neither the global bean nor the global prototype.
            Assert.IsTrue(globalBean && globalBean.globalBean2 != null && globalPrototype);
            // The new scene context resolves the global bean but has no TestBean of its own.
            Assert.AreSame(globalBean, SceneContext.Instance.GetBean<IGlobalBean>());
            Assert.Throws<NoSuchBeanException>(() => SceneContext.Instance.GetBean<TestBean>());
        }

        [UnityTest]
        public IEnumerator A_test_context_takes_unknown_types_from_mocks()
        {
            var first = Substitute.For<IMockedBean>();
            var second = Substitute.For<IMockedBean>();
            Mocks.Add<IMockedBean>(first);
            Mocks.Add<IMockedBean>(second);
            // The Mocks scene is the only one whose context is built with IsTestContext true.
            yield return Load(InjectroTestScenes.Mocks);

            // Received counts of 2 and 1 show that the first registered mock was used more often
            // during the scene's start-up, and plain GetBean returns the first mock.
            first.Received(2).DoWork();
            second.Received(1).DoWork();
            Assert.AreSame(first, Context.GetBean<IMockedBean>());
        }
    }
}
