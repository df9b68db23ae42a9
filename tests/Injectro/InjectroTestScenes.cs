/*
 * Builds the test scenes in code: Register maps each scene-name constant in
 * EngineStandIn.SceneTable to a builder and one Resources path in ResourceTable to a prefab
 * factory. Builders create a SceneContext or GlobalContext and give it lists of inactive objects
 * and prefabs to register. The context tests then expect those objects active after start-up.
 */
using System;
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Injectro.Example;
using Brarorix.Injectro.Test;
using Brarorix.Injectro.Test.Dependency;
using UnityEngine;

namespace Brarorix.Tests.Injectro
{
    /// <summary>
    /// The scenes of the Injectro tests, built from the first commit's test beans the way the
    /// player builds the game's scenes.
    /// </summary>
    public static class InjectroTestScenes
    {
        /// <summary>
        /// Main and Empty name Global as their global scene; the other scenes have none.
        /// </summary>
        public const string Main = "InjectroTest";
        public const string Global = "InjectroTestGlobal";
        public const string Empty = "Empty";
        public const string Mocks = "MocksTestScene";
        public const string Loop = "DependencyLoopScene";
        public const string Example = "ExampleTestScene";

        public static void Register()
        {
            EngineStandIn.SceneTable[Global] = BuildGlobal;
            EngineStandIn.SceneTable[Main] = BuildMain;
            // Empty holds only a scene context tied to Global, so it offers the global beans and
            // no scene beans.
            EngineStandIn.SceneTable[Empty] = () => Context(Global);
            // Only this context is a test context, which the mock test relies on to take unknown
            // types from registered mocks.
            EngineStandIn.SceneTable[Mocks] = () => Context(null, test: true).SingletonBeanPresetObjects.Add(Inactive("Mocked", typeof(MocksBeanTest)));
            // LoopBeanA and LoopBeanB name each other as their PostResolved dependency, so the
            // start-up of this scene must report a loop.
            EngineStandIn.SceneTable[Loop] = () => Context(null).SingletonBeanPresetObjects.Add(Inactive("Loop", typeof(LoopBeanA), typeof(LoopBeanB)));
            EngineStandIn.SceneTable[Example] = () => Context(null).SingletonBeanPresetObjects.Add(Inactive("Example", typeof(PoolManager), typeof(SectorManager)));
            // Each call of this factory makes a new inactive prefab with a SlaveBean3.
            EngineStandIn.ResourceTable["InjectroTest/ProtoSlave3"] = () => Prefab("ProtoSlave3", typeof(SlaveBean3));
        }

        /// <summary>
        /// Returns the object inactive, so whatever registers it decides when it starts.
        /// </summary>
        private static GameObject Inactive(string name, params Type[] components)
        {
            var go = new GameObject(name, components);
            go.SetActive(false);
            return go;
        }

        private static GameObject Prefab(string name, params Type[] components)
        {
            // MakePrefab receives an object that is already inactive.
            return EngineStandIn.MakePrefab(Inactive(name, components));
        }

        /// <summary>
        /// Pass null as globalScene for a context with no global scene, as the mock, loop and
        /// example scenes do.
        /// </summary>
        private static SceneContext Context(string globalScene, bool test = false)
        {
            var context = new GameObject("SceneContext").AddComponent<SceneContext>();
            context.GlobalContextSceneName = globalScene;
            context.IsTestContext = test;
            return context;
        }

        private static void BuildGlobal()
        {
            var context = new GameObject("GlobalContext").AddComponent<GlobalContext>();
            var beans = Inactive("GlobalBeans", typeof(GlobalBean), typeof(GlobalBean2));
            // With worldPositionStays false, the bean holder keeps its local transform under the
            // GlobalContext object.
            beans.transform.SetParent(context.transform, false);
            context.SingletonBeanPresetObjects.Add(beans);
            // The global prototype prefab serves CreatePrototype calls made on the global context.
            context.PrototypeBeanPrefabs.Add(Prefab("GlobalPrototypeBean", typeof(GlobalPrototypeBean)));
        }

        /// <summary>
        /// A singleton prefab (TestBean), preset objects, a scanned [Singleton] root with the
        /// dependency beans, and prototype prefabs, the PrototypeBean one with an inactive child.
        /// </summary>
        private static void BuildMain()
        {
            var context = Context(Global);
            context.SingletonBeanPrefabs.Add(Prefab("TestBean", typeof(TestBean)));
            context.SingletonBeanPresetObjects.Add(Inactive("Presets", typeof(TestBeanTwo), typeof(CollectionInjectBean)));
            // Unlike the presets, this root is created active and is not added to any list of the
            // context.
            new GameObject("Scanned", typeof(CallOrder), typeof(BeanA), typeof(BeanB), typeof(BeanC), typeof(BeanD),
                typeof(BeanE), typeof(BeanF), typeof(BeanG), typeof(SingletonBean), typeof(SingletonBeanWithInjects), typeof(InkoveOrderBean));

            var prototype = Prefab("PrototypeBean", typeof(PrototypeBean), typeof(HierarchyBean));
            // The child is parented with worldPositionStays false, keeping its local transform
            // under the prefab root.
            Inactive("InactiveChild", typeof(PrototypeBean2)).transform.SetParent(prototype.transform, false);
            context.PrototypeBeanPrefabs.AddRange(new List<GameObject>
            {
                prototype,
                Prefab("SlaveBean", typeof(SlaveBean)),
                Prefab("SlaveBean2", typeof(SlaveBean2)),
                Prefab("CollectionInjectProto", typeof(CollectionInjectProto)),
                Prefab("CollectionInjectSlave", typeof(CollectionInjectSlave)),
                Prefab("PrototypeBean3", typeof(PrototypeBean3)),
            });
        }
    }

    /// <summary>Two beans that each declare the other as their PostResolved dependency.</summary>
    [PostResolveDependency(typeof(LoopBeanB))]
    public class LoopBeanA : MonoBehaviour, IPostResolved
    {
        /// <summary>
        /// The body is empty; only the mutual dependency declared in the attributes matters.
        /// </summary>
        public void PostResolved() { }
    }

    [PostResolveDependency(typeof(LoopBeanA))]
    public class LoopBeanB : MonoBehaviour, IPostResolved
    {
        public void PostResolved() { }
    }
}
