/*
 * Integration tests for CreatePrototype and CreatePrototypeFromPrefab on the InjectroTest scene.
 * Each test gets TestBean or TestBeanTwo from the context and asks for a prototype by interface,
 * by concrete class or by abstract base type, or takes one from a prefab. It then checks DoWork
 * strings, injected fields and the parent transform. The last test checks that two prefabs
 * carrying the same component type give different instances.
 */
using Brarorix.Injectro.Core;
using NUnit.Framework;
using System.Collections;
using UnityEngine;
using UnityEngine.TestTools;

namespace Brarorix.Injectro.Test.Integration
{
    public class CreatePrototypeBean : BaseLoadSceneForTest
    {
        protected override string SceneName
        {
            get
            {
                return "InjectroTest";
            }
        }

        [UnityTest]
        public IEnumerator By_interface()
        {
            yield return LoadScene();

            TestBean testBeanFrom = context.GetBean<TestBean>();
            // Asking by the IProtoOne interface must return PrototypeBean, as the expected DoWork
            // string shows.
            IProtoOne beanBy = context.CreatePrototype<IProtoOne>(testBeanFrom);

            Assert.That(beanBy, Is.Not.Null);
            Assert.That(beanBy.DoWork(), Is.EqualTo("PrototypeBean.DoWork"));

            yield return null;
        }

        [UnityTest]
        public IEnumerator By_class_with_injected_bean_from_hierarchy()
        {
            yield return LoadScene();

            TestBean testBeanFrom = context.GetBean<TestBean>();
            PrototypeBean beanBy = context.CreatePrototype<PrototypeBean>(testBeanFrom);

            Assert.That(beanBy, Is.Not.Null);
            Assert.That(beanBy.DoWork(), Is.EqualTo("PrototypeBean.DoWork"));

            // HierarchyBean is injected when the prototype is created; this checks that it is set
            // and is the HierarchyBean component.
            Assert.That(beanBy.HierarchyBean, Is.Not.Null);
            Assert.That(beanBy.HierarchyBean.DoWork(), Is.EqualTo("HierarchyBean.DoWork"));

            yield return null;
        }

        [UnityTest]
        public IEnumerator By_base_abstract_class()
        {
            yield return LoadScene();

            TestBean testBeanFrom = context.GetBean<TestBean>();
            // The abstract base type must resolve to its concrete subclass PrototypeBean.
            AbstractPrototypeBean beanBy = context.CreatePrototype<AbstractPrototypeBean>(testBeanFrom);

            Assert.That(beanBy, Is.Not.Null);
            Assert.That(beanBy.DoWork(), Is.EqualTo("PrototypeBean.DoWork"));

            yield return null;
        }

        [UnityTest]
        public IEnumerator Slave_and_check_transform_parent()
        {
            yield return LoadScene();

            TestBean testBeanFrom = context.GetBean<TestBean>();
            PrototypeBean beanBy = context.CreatePrototype<PrototypeBean>(testBeanFrom);
            // Passing beanBy.transform as the parent must make the slave a child of the prototype,
            // which the last assert checks.
            SlaveBean beanSlave = context.CreatePrototype<SlaveBean>(beanBy, beanBy.transform);

            Assert.That(beanSlave, Is.Not.Null);
            Assert.That(beanSlave.DoWork(), Is.EqualTo("SlaveBean.DoWork"));
            Assert.That(beanSlave.transform.parent, Is.EqualTo(beanBy.transform));

            yield return null;
        }

        [UnityTest]
        public IEnumerator From_unregistred_prefab()
        {
            yield return LoadScene();

            // ProtoSlave3 is loaded straight from Resources, so the prefab does not have to be
            // known to the context beforehand.
            var prefabSlave3 = Resources.Load("InjectroTest/ProtoSlave3", typeof(GameObject)) as GameObject;
            SlaveBean3 slave3 = context.CreatePrototypeFromPrefab<SlaveBean3>(prefabSlave3);
            Assert.That(slave3, Is.Not.Null);
            Assert.That(slave3.DoWork(), Is.EqualTo("SlaveBean3.DoWork"));

            yield return null;
        }

        [UnityTest]
        public IEnumerator Which_has_duplicate_but_resolve_by_specific_prefab()
        {
            yield return LoadScene();
            // TestBeanTwo holds a second prefab with SlaveBean3 in its PrefabWithSlaveBean3 field.
            TestBeanTwo testBeanFromItem = context.GetBean<TestBeanTwo>();
            var prefabSlave3 = Resources.Load("InjectroTest/ProtoSlave3", typeof(GameObject)) as GameObject;
            // The same component type is created from two different prefabs.
            SlaveBean3 slave3untracked = context.CreatePrototypeFromPrefab<SlaveBean3>(prefabSlave3);
            SlaveBean3 slave3 = context.CreatePrototypeFromPrefab<SlaveBean3>(testBeanFromItem.PrefabWithSlaveBean3);
            
            Assert.That(slave3, Is.Not.Null);
            // The instance from TestBeanTwo's prefab must differ from the one made from the
            // Resources prefab.
            Assert.That(slave3, Is.Not.EqualTo(slave3untracked));

            yield return null;
        }
    }
}
