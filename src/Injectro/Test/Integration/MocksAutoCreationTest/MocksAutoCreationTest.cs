/*
 * Tests injection of a pool manager and a calculator into MocksAutoCreationInitiator, whose
 * CreateObject and UndoAll pull objects from the pool, track them and return them. The test
 * registers only the calculator substitute and drives the initiator through the context. It then
 * checks that the initiator's calculator is that substitute.
 */
using NSubstitute;
using NUnit.Framework;
using System.Collections;
using UnityEngine;
using UnityEngine.TestTools;
using Brarorix.Injectro.Core;
using Brarorix.Injectro.Example;

namespace Brarorix.Injectro.Test.Integration.MocksAutoCreationTest
{
    [PostResolveDependency]
    public class MocksAutoCreationInitiator : MonoBehaviour, ITestMocksCreationInitiator
    {
        [Inject] IPoolManager poolManager;
        [Inject] IMockCalculator calculator;
        /// <summary>
        /// The list is null until PostResolved runs, so CreateObject and UndoAll must only be
        /// called after the bean is resolved.
        /// </summary>
        System.Collections.Generic.List<GameObject> createdObjects;

        public void PostResolved() 
        {
            createdObjects = new System.Collections.Generic.List<GameObject>();
        }
        public void CreateObject(string name)
        {
            Debug.LogFormat("Trying to pull ({0}) object", name);
            var t = poolManager.GetFromPool(name);

            // Keeps each pulled object once: if the pool hands back the same object, or null,
            // twice, the list still holds a single entry for it.
            if (!createdObjects.Contains(t))
            {
                createdObjects.Add(t);
            }

            Debug.LogFormat("Object ({0}) pulled successfully", t != null ? t.name : name);

            Debug.LogFormat("All pulled objects ({0}):", createdObjects.Count);
            foreach (var go in createdObjects)
            {
                Debug.LogFormat("{0}", go != null ? go.name : "null");
            }
        }

        public void UndoAll()
        {
            Debug.LogFormat("Trying to undo changes");
            foreach (var go in createdObjects)
            {
                poolManager.ReturnToPool(go);
            }
            // The list is cleared after every object is returned, so the next UndoAll does not
            // return them again; the log that follows always prints 0.
            createdObjects.Clear();
            Debug.LogFormat("Pulled objects cleared ({0})", createdObjects.Count);
        }

        public IMockCalculator Calculator { get { return calculator; } }
    }

    public class MocksAutoCreationTest : BaseLoadSceneForTest
    {
        protected override string SceneName
        {
            get
            {
                return "MocksAutoCreationTestScene";
            }
        }

        [UnityTest]
        public IEnumerator Test_mocks_works_properly()
        {
            var calc = Substitute.For<IMockCalculator>();
            // ReturnsForAnyArgs makes every Add call return 10, so Add(10, 5) giving 10 shows the
            // injected calculator is this substitute.
            calc.Add(1, 1).ReturnsForAnyArgs(10);
            Mocks.Add<IMockCalculator>(calc);

            yield return LoadScene();

            var mocksCreationInitiator = context.GetBean<ITestMocksCreationInitiator>();

            mocksCreationInitiator.CreateObject("String 1");
            mocksCreationInitiator.CreateObject("String 2");
            mocksCreationInitiator.UndoAll();

            Assert.That(mocksCreationInitiator.Calculator.Add(10, 5), Is.EqualTo(10));

            yield return null;
        }
    }
}
