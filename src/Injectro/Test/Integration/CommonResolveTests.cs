/*
 * Integration tests on the InjectroTest scene for far-bean lookup, context injection, injection
 * into inactive objects and array injection along a creation chain. Each test loads the scene,
 * gets TestBean or CollectionInjectBean from the context, creates prototypes from it with
 * CreatePrototype and asserts on the results. Each test chains its calls, passing the bean just
 * made as the source of the next CreatePrototype call.
 */
using Brarorix.Injectro.Core;
using NUnit.Framework;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.TestTools;

namespace Brarorix.Injectro.Test.Integration
{
    public class CommonResolveTests : BaseLoadSceneForTest
    {
        protected override string SceneName
        {
            get
            {
                return "InjectroTest";
            }
        }

        [UnityTest]
        public IEnumerator Rresolve_far_bean()
        {
            yield return LoadScene();

            TestBean testBeanFrom = context.GetBean<TestBean>();
            // TestBean is the source bean for this prototype, which is the first link of the
            // chain.
            PrototypeBean beanBy = context.CreatePrototype<PrototypeBean>(testBeanFrom);

            // The second argument is a parent transform, so SlaveBean is made a child of the
            // prototype.
            SlaveBean beanSlave = context.CreatePrototype<SlaveBean>(beanBy, beanBy.transform);
            SlaveBean2 beanSlave2 = context.CreatePrototype<SlaveBean2>(beanBy);
            // FarBean searches from beanBy; two SlaveBean2-typed candidates do not exist, so the
            // assert below accepts either of the slaves made from beanBy.
            SlaveBean2 beanSlaveFar = context.FarBean<SlaveBean2>(beanBy);
            // With a null source this test still expects more than one ISlaveBean, here after the
            // two slaves were created.
            ICollection<ISlaveBean> beanSlaveFar2 = context.FarBeans<ISlaveBean>(null);

            Assert.That(beanSlave, Is.Not.Null);
            Assert.That(beanSlave2, Is.Not.Null);
            Assert.That(beanSlave2.DoWork(), Is.EqualTo("SlaveBean2.DoWork"));
            // Either slave passes, because both were created from beanBy.
            Assert.That(beanSlaveFar, Is.EqualTo(beanSlave).Or.EqualTo(beanSlave2));
            Assert.That(beanSlaveFar2, Has.Count.GreaterThan(1));

            yield return null;
        }

        [UnityTest]
        public IEnumerator Far_resolve_null_or_empty_beans_without_exceptions()
        {
            yield return LoadScene();

            // In a freshly loaded scene no slaves exist yet, so the test expects FarBean to return
            // null and FarBeans to return an empty collection, not to throw.
            SlaveBean2 beanSlaveFar = context.FarBean<SlaveBean2>(null);
            ICollection<ISlaveBean> beanSlaveFar2 = context.FarBeans<ISlaveBean>(null);

            Assert.That(beanSlaveFar, Is.Null);
            Assert.That(beanSlaveFar2, Is.Empty);

            yield return null;
        }


        [UnityTest]
        public IEnumerator Inejct_SceneContext_into_bean()
        {
            yield return LoadScene();

            TestBean testBeanFrom = context.GetBean<TestBean>();
            PrototypeBean beanBy = context.CreatePrototype<PrototypeBean>(testBeanFrom);

            SlaveBean beanSlave = context.CreatePrototype<SlaveBean>(beanBy);
            Assert.That(beanSlave, Is.Not.Null);
            Assert.That(beanSlave.DoWork(), Is.EqualTo("SlaveBean.DoWork"));
            
            // The slave's injected context must be the same instance that LoadScene read from
            // SceneContext.Instance.
            Assert.That(beanSlave.context, Is.EqualTo(context));

            yield return null;
        }

        [UnityTest]
        public IEnumerator Inejct_inactive_bean()
        {
            yield return LoadScene();

            // ProtoMaster is loaded as a prefab from Resources, not taken from the scene.
            var prefabPrototype = Resources.Load("InjectroTest/ProtoMaster", typeof(GameObject)) as GameObject;
            PrototypeBean prototype = context.CreatePrototypeFromPrefab<PrototypeBean>(prefabPrototype);
            Assert.That(prototype, Is.Not.Null);

            // beanOnInactiveGameObject must still be injected even though, as the test name
            // states, its object is inactive.
            Assert.That(prototype.beanOnInactiveGameObject, Is.Not.Null);

            yield return null;
        }

        [UnityTest]
        public IEnumerator Inejct_growing_collection()
        {
            yield return LoadScene();

            // CollectionInjectBean is the root of a three-link chain: root, then a
            // CollectionInjectProto made from the root, then a CollectionInjectSlave made from
            // that prototype.
            CollectionInjectBean injectBean = context.GetBean<CollectionInjectBean>();
            CollectionInjectProto injectBeanProto = context.CreatePrototype<CollectionInjectProto>(injectBean);
            CollectionInjectSlave injectBeanSlave = context.CreatePrototype<CollectionInjectSlave>(injectBeanProto);

            // arrayBeans grows by one per link: the root holds only itself, the prototype holds
            // the root and itself, and the slave holds all three.
            Assert.That(injectBean.arrayBeans, Is.EquivalentTo(new[] { injectBean }));
            Assert.That(injectBeanProto.arrayBeans, Is.EquivalentTo(new[] { injectBean, injectBeanProto }));
            Assert.That(injectBeanSlave.arrayBeans, Is.EquivalentTo(new[] { injectBean, injectBeanProto, injectBeanSlave }));

            // self must be the very instance it sits on, not another bean of the same type.
            Assert.That(injectBean.self, Is.SameAs(injectBean));
            Assert.That(injectBeanProto.self, Is.SameAs(injectBeanProto));
            Assert.That(injectBeanSlave.self, Is.SameAs(injectBeanSlave));

            yield return null;
        }
    }
}
