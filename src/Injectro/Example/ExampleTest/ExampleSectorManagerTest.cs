/*
 * Integration test that registers an NSubstitute mock as the pool manager, loads a scene, and
 * checks that the scene's beans asked the pool for ten objects while being resolved.
 */
using System.Collections;
using NSubstitute;
using Brarorix.Injectro.Core;
using Brarorix.Injectro.Test.Integration;
using UnityEngine;
using UnityEngine.TestTools;

namespace Brarorix.Injectro.Example.ExampleTest
{
    public class ExampleSectorManagerTest : BaseLoadSceneForTest
    {
        protected override string SceneName => "ExampleTestScene";

        [UnityTest]
        public IEnumerator Invoke_PoolManager_GetFromPool()
        {
            var poolManager = Substitute.For<IPoolManager>();
            // The mock is registered before LoadScene so that it is already in place when the
            // scene's beans are injected.
            Mocks.Add<IPoolManager>(poolManager);
            yield return LoadScene();
            // Ten matches the ten GetFromPool calls made in SectorManager.PostResolved, and the
            // name argument is not checked.
            poolManager.Received(10).GetFromPool(Arg.Any<string>());
            Debug.Log(SceneContext.Instance.DebugContext());
            yield return null;
        }

    }
}
