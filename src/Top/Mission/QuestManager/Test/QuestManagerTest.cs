/*
 * Play-mode integration test for the quest flow. It registers mocks for the pool, preferences,
 * player, camera, sectors, map, target marks and timed analytics, then loads the quest test scene.
 * It drives the player by moving the TestMarkForPlayer object, because the mocked player and
 * camera positions read that transform. After each move it waits two frames, then checks how many
 * TestMarkForActivationPoint objects remain and what the map icon, target point and analytics
 * mocks received. The run covers taking quest TQ1, walking its waypoints, leaving without
 * returning, dying through the quest manager, taking a quest again and returning.
 */
using Brarorix.Injectro.Test.Integration;
using NSubstitute;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.TestTools;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Common.TestHelpers;
using Brarorix.Top.Global.Preference;
using Brarorix.Top.Mission.QuestManager.Tasks;
using Brarorix.Top.Mission.QuestManager.Test.ScriptForTestOnly;
using NUnit.Framework;
using Brarorix.Top.Mission.Player;
using System;
using System.Linq;
using Brarorix.Top.Common.Map;
using Brarorix.Top.Common.SectorManager;
using Brarorix.Top.Global.TimeTracking;
using Brarorix.Top.Global.Analytics;
using Brarorix.Top.Mission.Camera;
using Brarorix.Top.Mission.TargetMark;

namespace Brarorix.Top.Mission.QuestManager.Test
{
    public class QuestManagerTest : BaseLoadSceneForTest
    {
        private GameObject playerGO;
        private IMapManager mockedMapManager;
        /// <summary>
        /// The single active sector, 1, matches the sector mock, which returns 1 for every
        /// position.
        /// </summary>
        private List<int> listOfSectors = new List<int> {1};

        private ITargetMarkManager mockedTargetMarkManager;
        
        protected override string SceneName => "QuestManagerTestScene";
        
        [UnityTest]
        public IEnumerator WideQuestManagerTest()
        {
            MockPoolManger();
            MockPreferen();
            MockPlayerManager();
            MockCameraManager();
            MockForSectorManager();
            MockMapManager();
            MockMarkManager();
            var timedAnalyticManager = TestUtils.Mock<ITimedAnalyticManager>();
            
            yield return LoadScene();
            
            playerGO = UnityEngine.Object.FindObjectOfType<TestMarkForPlayer>().gameObject;
            // The scene starts with two activation points.
            Assert.That(UnityEngine.Object.FindObjectsOfType<TestMarkForActivationPoint>().Length, Is.EqualTo(2));
            
            // Loading must already have set a quest-line map icon, and no target point should be
            // set before any quest starts.
            mockedMapManager.Received().SetMapIcon(Arg.Any<int>(), MapIconType.QuestLine1, Arg.Any<Vector3>(), Quaternion.identity);
            mockedTargetMarkManager.DidNotReceive().UpdateSetTargetPoint(Arg.Any<Vector3>());
            
            //start quest 1
                playerGO.transform.position = Vector3.zero; // way point 1
                // Two frames give the scene's components time to see the new player position
                // before the assertions run.
                yield return new CustomWaitFrame(2);
                Assert.That(UnityEngine.Object.FindObjectsOfType<TestMarkForActivationPoint>().Length, Is.EqualTo(0));//quest give
                
                // Once the quest is taken, a target point must have been set and a QuestStart
                // event sent for TQ1.
                mockedTargetMarkManager.Received().UpdateSetTargetPoint(Arg.Any<Vector3>());
                timedAnalyticManager.Received().SendEvent(AnalyticsEventType.QuestStart, "TQ1");

            //way point 2
                playerGO.transform.position = new Vector3(10, 0, 0);//way point 2
                yield return new CustomWaitFrame(2);
            
                playerGO.transform.position = new Vector3(10, 0, 10); // way point comlete quest
                yield return new CustomWaitFrame(2);
                Assert.That(UnityEngine.Object.FindObjectsOfType<TestMarkForActivationPoint>().Length, Is.EqualTo(1));//qiest give

            playerGO.transform.position = new Vector3(20, 0, 0);//commplete dont return to quest give
            yield return new CustomWaitFrame(2);
            
            //player dont return
                Assert.That(UnityEngine.Object.FindObjectsOfType<TestMarkForActivationPoint>().Length, Is.EqualTo(0));//qiest give

                playerGO.transform.position = new Vector3(40, 0, 0); // way point did
                yield return new CustomWaitFrame(2);
                
                // Death is reported through the quest manager taken from the test context; one
                // activation point is expected afterwards.
                context.GetBean<IQuestManager>().PlayerWasDie();
                yield return new CustomWaitFrame(2);

            Assert.That(UnityEngine.Object.FindObjectsOfType<TestMarkForActivationPoint>().Length, Is.EqualTo(1));//qiest give

            playerGO.transform.position = new Vector3(20, 0, 0);
            yield return new CustomWaitFrame(2);
            
            //start new quest
                playerGO.transform.position = new Vector3(30, 0, 0);
                yield return new CustomWaitFrame(2);
                
                playerGO.transform.position = new Vector3(30, 0, 10); //comeback
                yield return new CustomWaitFrame(2);
                Assert.That(UnityEngine.Object.FindObjectsOfType<TestMarkForActivationPoint>().Length, Is.EqualTo(2));//quest give
                // By the end, a QuestDone event must have been sent for TQ1.
                timedAnalyticManager.Received().SendEvent(AnalyticsEventType.QuestDone, "TQ1");
        }

        private void MockPoolManger()
        {
            var poolMock =  TestUtils.Mock<IPoolManager>();
            // Pool calls are routed to real Instantiate and Destroy so that pooled objects exist
            // in the scene, and ReturnToPool always reports true.
            poolMock.GetFromPool(Arg.Any<GameObject>(),  Arg.Any<Vector3>(), Arg.Any<Quaternion>()).Returns( info => UnityEngine.Object.Instantiate((GameObject)info[0], (Vector3)info[1], (Quaternion)info[2]));
            poolMock.ReturnToPool(Arg.Any<GameObject>()).Returns( info =>
            {
                UnityEngine.Object.Destroy((GameObject)info[0]);
                return true;
            });
        }
        
        private void MockPreferen()
        {
            var preferenManager = TestUtils.Mock<IPreferenceManager>();
            // No quests are stored as finished, so quest availability starts from scratch.
            preferenManager.LoadValue("FinishedQuests", Arg.Any<HashSet<string>>()).Returns(info => new HashSet<string>());
        }
        
        private void MockPlayerManager()
        {
            var manager = TestUtils.Mock<IPlayerManager>();
            manager.GetPlayerPosition().Returns( info => GameObject.FindObjectOfType<TestMarkForPlayer>().transform.position);
            // The player is always reported alive.
            manager.IsAlive().Returns(info => true); 
        }

        private void MockMapManager()
        {
            mockedMapManager =  TestUtils.Mock<IMapManager>();
        }
        
        private void MockMarkManager()
        {
            mockedTargetMarkManager = TestUtils.Mock<ITargetMarkManager>();
        }
        
        private void  MockCameraManager()
        {
            TestUtils.Mock<ICameraManager>().GetGameCameraPosition().Returns( info => GameObject.FindObjectOfType<TestMarkForPlayer>().transform.position);
        }
        
        private void MockForSectorManager()
        {
            var manager = TestUtils.Mock<ISectorManager>();
            manager.GetSector(Arg.Any<Vector3>()).Returns( info => 1);
            // The ref argument is replaced by assigning callInfo[0], so every caller of
            // GetAllActiveSectors receives the shared one-sector list.
            manager.WhenForAnyArgs(x => x.GetAllActiveSectors(ref listOfSectors)).Do(callInfo =>
            {
                callInfo[0] = listOfSectors;
            });
        }
    }
}
