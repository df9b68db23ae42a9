/*
 * Play-mode tests for the pedestrian manager in a dedicated scene, with its collaborators replaced
 * by NSubstitute substitutes through TestUtils.Mock. Each test mocks the managers, loads the
 * scene, then fires the captured scene-load listener itself with a Location scene. The sector
 * manager substitute reads the fields activeSectors and sectorActive on every call, so a test
 * changes which sectors count as active just by assigning them. Pedestrians are counted as
 * DummyNPCPresenter objects after five real-time seconds, and TearDown restores the fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Injectro.Test.Integration;
using Brarorix.Top.Common.Database;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Common.SectorManager;
using Brarorix.Top.Common.TestHelpers;
using Brarorix.Top.Global.LoadScene;
using Brarorix.Top.Mission.Aerostat;
using Brarorix.Top.Mission.NPC;
using Brarorix.Top.Mission.RuntimeID;
using Brarorix.Top.Mission.UniversalDialing;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using NSubstitute;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.TestTools;
using Is = NUnit.Framework.Is;
using Object = UnityEngine.Object;

namespace Brarorix.Top.Mission.Pedestrian
{

    public class PedestrianManagerTest : BaseLoadSceneForTest
    {
        /// <summary>
        /// Next ID given out by the ID generator substitute; reset for each test.
        /// </summary>
        private int idIncrement;

        /// <summary>
        /// SceneName reads this, so each test assigns it before LoadScene.
        /// </summary>
        private string testScene = string.Empty;
        /// <summary>
        /// Returned by ref from the GetAllActiveSectors substitute; replacing the list changes what
        /// later calls report.
        /// </summary>
        private List<int> activeSectors = new List<int> {0};
        /// <summary>
        /// Answer of the IsInActiveSector substitute for any position.
        /// </summary>
        private bool sectorActive = true;
        /// <summary>
        /// Scene-load callback captured when the tested code registers it; tests invoke it by hand.
        /// </summary>
        private Action<SceneEventParametrs> loadSceneAction;

        protected override string SceneName => testScene;

        #region Test

        [UnityTest]
        public IEnumerator CreatePedestrian_In_Active_Sectors_Destroy_InInactive_Sectors()
        {
            // Arrange
            MockManagers();
            testScene = "PedestrianManagerTestScene";
            yield return LoadScene();
            // Invoked by hand because the load scene manager is a substitute; it needs the
            // listener to have been captured while the scene loaded.
            loadSceneAction.Invoke(new SceneEventParametrs { SceneContainer = new SceneContainer { SceneType = SceneType.Location } });
            StaffSetup();
            sectorActive = true;

            // Act
            yield return new WaitForSecondsRealtime(5);

            // Assert
            var npcBasedObjects = Object.FindObjectsOfType<DummyNPCPresenter>();
            // InRange is inclusive, so between 1 and 30 pedestrians must have spawned.
            Assert.That(npcBasedObjects.Length, Is.InRange(1, 30));
            var count = npcBasedObjects.Length;
            
            // Act
            sectorActive = false;
            // Every position still maps to sector 0, but only sector 1 is active and no position
            // is reported active, so existing pedestrians are outside the active area and the
            // count must drop.
            activeSectors = new List<int> {1};
            yield return new WaitForSecondsRealtime(5);

            // Assert
            npcBasedObjects = Object.FindObjectsOfType<DummyNPCPresenter>();
            Assert.That(npcBasedObjects.Length, Is.LessThan(count));
        }

        [UnityTest]
        public IEnumerator All_Pedestrian_Do_Not_Have_Overlap_With_Other_Pedestrian()
        {
            // Arrange
            MockManagers();
            testScene = "PedestrianManagerTestScene";
            yield return LoadScene();
            loadSceneAction.Invoke(new SceneEventParametrs { SceneContainer = new SceneContainer { SceneType = SceneType.Location } });
            StaffSetup();
            sectorActive = true;

            // Act
            yield return new WaitForSecondsRealtime(5);

            // Assert
            var npcBasedObjects = Object.FindObjectsOfType<DummyNPCPresenter>();
            Assert.That(npcBasedObjects.Length, Is.InRange(1, 30));
            foreach (var pedestrianPresenter in npcBasedObjects)
            {
                var capsuleCollider = pedestrianPresenter.GetComponentInChildren<CapsuleCollider>();
                // The capsule's local center is converted to a world point, so the sphere is tested
                // around the pedestrian.
                var colliders = Physics.OverlapSphere(capsuleCollider.transform.TransformPoint(capsuleCollider.center), capsuleCollider.radius);
                foreach (var collider1 in colliders)
                {
                    // No hit may belong to another pedestrian.
                    var owner = collider1.GetComponentInParent<DummyNPCPresenter>();
                    Assert.That(owner == null || owner == pedestrianPresenter, Is.EqualTo(true));
                }
            }
        }        
        
        
        [UnityTest]
        public IEnumerator Pedestrian_Aerostat_Attach()
        {
            // Arrange
            MockManagers();
            testScene = "PedestrianManagerTestScene";
            yield return LoadScene();
            loadSceneAction.Invoke(new SceneEventParametrs { SceneContainer = new SceneContainer { SceneType = SceneType.Location } });
            StaffSetup();
            sectorActive = true;

            // Act
            yield return new WaitForSecondsRealtime(5);

            // Assert
            var pedestrianManager = context.GetBean<IPedestrianManager>();
            var npcPresenters = new List<NPCTarget>();
            pedestrianManager.FillNPCTargetsList(ref npcPresenters);
            // The target is half a unit above the first pedestrian listed; the test checks only
            // that the call reaches the NPC manager with the same ID and point.
            var attachPoint = npcPresenters[0].Transform.position + Vector3.up * 0.5f;
            pedestrianManager.AttachAerostat(npcPresenters[0].ID, attachPoint);
            context.GetBean<INPCManager>().Received().AttachAerostat(npcPresenters[0].ID, attachPoint);
        }
        #endregion
        
        /// <summary>
        /// Restores the defaults that the sector and ID substitutes read, so the next test starts
        /// from sector 0 and ID 0.
        /// </summary>
        [TearDown]
        public void ClearResource()
        {
            activeSectors = new List<int>() {0};
            idIncrement = 0;
            sectorActive = true;
        }
        
        
        
        private void MockManagers()
        {
            MockPoolManager();
            MockIDManager();
            MockSectorManager();
            MockDataBaseManager();
            MockUniversalDialer();
            MockLoadSceneManager();
        }

        private void MockUniversalDialer()
        {
            TestUtils.Mock<IUniversalDialer>();
        }
        
        private void MockDataBaseManager()
        {
            var dataBaseManager = TestUtils.Mock<IDatabaseManager>();
            dataBaseManager.GetInfo<PedestrianSpawnSet>(Arg.Any<string>()).Returns(args =>
                Object.FindObjectOfType<PedestrianManagerTestStaff>().spawnSet);
            
            dataBaseManager.GetInfo<NPCInfo>(Arg.Any<string>()).Returns(args =>
                Object.FindObjectOfType<PedestrianManagerTestStaff>().testInfo);
        }

        private void StaffSetup()
        {
        }


        private void MockSectorManager()
        {
            var sectorManager = TestUtils.Mock<ISectorManager>();
            sectorManager.GetDynamicWorldCenter().Returns(x =>
            {
                return Vector3.zero;
            });
            
            sectorManager.GetSectorCount().Returns(1);
            // Any GetAllActiveSectors call writes the current activeSectors list back through the
            // ref argument, read at call time rather than at setup.
            sectorManager.WhenForAnyArgs(x => x.GetAllActiveSectors(ref activeSectors)).Do(x =>
                {
                    x[0] = activeSectors;
                }
            );
            
            sectorManager.IsInActiveSector(Arg.Any<Vector3>()).Returns(info =>
            {
                return sectorActive;
            });
            
            // Every position maps to sector 0, matching the initial active list {0}.
            sectorManager.GetSector(Arg.Any<Vector3>()).Returns(0);
        }

        private void MockIDManager()
        {
            var idManager = TestUtils.Mock<IRuntimeGeneratorID>();
            idIncrement = 0;
            // Yields 0, 1, 2, and so on, so each spawned object gets a distinct ID.
            idManager.GetUniqueID().Returns(
                info =>
                {
                    return idIncrement++;
                });
        }
        
        private void MockPoolManager()
        {
            var poolManager = TestUtils.Mock<IPoolManager>();
            // Nothing is pooled: each request instantiates a fresh copy, activates it and calls
            // Init on every IInitable in it and its children.
            poolManager.GetFromPool(Arg.Any<GameObject>()).Returns(
                args =>
                {
                    var go = Object.Instantiate(args[0] as GameObject);
                    go.SetActive(true);
                    var initables = go.GetComponentsInChildren<IInitable>();
                    foreach (var initable in initables)
                    {
                        initable.Init();
                    }

                    return go;
                });
            
            // Mirrors GetFromPool: deactivates, unparents and DeInits every IInitable, then
            // destroys the object and reports success.
            poolManager.ReturnToPool(Arg.Any<GameObject>()).Returns(args =>
            {
                var go = args[0] as GameObject;
                
                go.SetActive(false);
                go.transform.SetParent(null);
                var initables = go.GetComponentsInChildren<IInitable>();
                foreach (var initable in initables)
                {
                    initable.DeInit();
                }
                Object.Destroy(go);
                return true;
            });
        }
        
        private void MockLoadSceneManager()
        {
            var manager = TestUtils.Mock<ILoadSceneManager>();
            // Stores the LoadSceneEvent listener for any context type it is registered with.
            manager.When(x => x.AddListener<LoadSceneEvent>(Arg.Any<Action<SceneEventParametrs>>(), Arg.Any<EventContextType>()))
                .Do(info =>
                {
                    loadSceneAction =  (Action<SceneEventParametrs>)info[0];
                });
        }
    }
}
