/*
 * Play-mode tests that load a prepared scene, drive the batching manager through a captured
 * load-event handler, and then check which objects share a combined mesh. The scene loader mock
 * records the handler registered through AddListener, and RaiseLoadEvent then calls it with a
 * location event for the active scene. The checks rely on objects combined into one batch
 * reporting the same shared mesh.
 */
using Brarorix.Injectro.Test.Integration;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.TestHelpers;
using Brarorix.Top.Global.LoadScene;
using Brarorix.Top.Mission.Camera;
using NUnit.Framework;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.TestTools;
using static NSubstitute.Arg;
using Object = UnityEngine.Object;
using static NSubstitute.SubstituteExtensions;

namespace Brarorix.Top.Mission.SemiStaticBatching.Test
{
    public class SemiStaticBatchingTest : BaseLoadSceneForTest
    {
        /// <summary>
        /// Holds the handler captured from AddListener; it stays null if nothing registers, which
        /// makes RaiseLoadEvent a no-op.
        /// </summary>
        private Action<SceneEventParametrs> loadSceneAction;

        protected override string SceneName => "SemiStaticBatchingTest";

        [UnityTest]
        public IEnumerator Check_global_static_batching()
        {
            MockMangers();
            
            yield return LoadScene();

            RaiseLoadEvent();

            AssertSameMesh(Object.FindObjectOfType<SemiStaticBatchingHelper>().StaticGlobal);
        }

        /// <summary>
        /// Uses the first object's shared mesh as the reference, so the array must hold at least
        /// one object; every object with a different mesh is collected so a failure lists them all,
        /// and the reference mesh is returned for cross-set comparison.
        /// </summary>
        private static Mesh AssertSameMesh(GameObject[] helperStaticGlobal)
        {
            Mesh mesh = helperStaticGlobal[0].GetComponent<MeshFilter>().sharedMesh;
            var incorrectObjects = new List<GameObject>();
            foreach (var item in helperStaticGlobal)
            {
                if (!mesh.Equals(item.GetComponent<MeshFilter>().sharedMesh))
                {
                    incorrectObjects.Add(item);
                }
            }
            Assert.That(incorrectObjects, NUnit.Framework.Is.Empty);
            return mesh;
        }

        [UnityTest]
        public IEnumerator Check_sector_static_batching()
        {
            MockMangers();

            yield return LoadScene();

            RaiseLoadEvent();

            var helper = Object.FindObjectOfType<SemiStaticBatchingTestHelper>();
            var meshA = AssertSameMesh(helper.SectorAObjects);
            var meshB = AssertSameMesh(helper.SectorBObjects);

            // Different meshes for the two sets show their objects were batched separately, as
            // expected when they fall in different sectors.
            Assert.AreNotEqual(meshA, meshB);
        }

        private void MockMangers()
        {
            var mockCameraManager = TestUtils.Mock<ICameraManager>();
            // Camera queries resolve lazily to the main camera at call time.
            mockCameraManager.GetFollowTarget().Returns(info => UnityEngine.Camera.main.transform);
            mockCameraManager.GetGameCameraPosition().Returns(info => UnityEngine.Camera.main.transform.position);

            var mockLoadSceneManager = TestUtils.Mock<ILoadSceneManager>();
            // info[0] is the first argument of AddListener, which is the handler itself.
            mockLoadSceneManager.When(manager => manager.AddListener<LoadSceneEvent>(Any<Action<SceneEventParametrs>>(), Any<EventContextType>()))
                .Do(info => loadSceneAction = (Action<SceneEventParametrs>)info[0]);
        }

        private void RaiseLoadEvent()
        {
            loadSceneAction?.Invoke(new SceneEventParametrs() { SceneContainer = new SceneContainer() { SceneType = SceneType.Location}, Scene = SceneManager.GetActiveScene() });
        }
    }
}
