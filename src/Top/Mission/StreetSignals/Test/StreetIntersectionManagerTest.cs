/*
 * Play-mode test that the intersection manager gives two lines opposite car-collider states and
 * then flips them on its timer. The sector manager is stubbed so every position falls in sector 0,
 * which is always reported active. The scene-load stub captures the listener the manager
 * registers. The test then calls that listener by hand with a Location event to run Prepare.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NSubstitute;
using NUnit.Framework;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.SectorManager;
using Brarorix.Injectro.Core;
using Brarorix.Injectro.Test.Integration;
using Brarorix.Top.Common.TestHelpers;
using Brarorix.Top.Global.LoadScene;
using UnityEngine;
using UnityEngine.TestTools;

namespace Brarorix.Top.Mission.StreetSignals.Test
{
    public class StreetIntersectionManagerTest : BaseLoadSceneForTest
    {
        protected override string SceneName => "StreetIntersectionManagerTestScene";
        
        private List<int> activeSectors = new List<int>(){0};
        private bool sectorActive = true;

        private Action<SceneEventParametrs> changeSceneAction;

        [UnityTest]
        public IEnumerator ChangeLineTest()
        {
            MockManagers();
            
            yield return LoadScene();
            
            StreetIntersectionManagerTestStaff staff = GameObject.FindObjectOfType<StreetIntersectionManagerTestStaff>(); 

            // Invokes the captured Prepare callback as if a Location scene had loaded. It runs
            // ChangeLine on each intersection synchronously, so the state can be asserted at once.
            changeSceneAction(new SceneEventParametrs()
            {
                SceneContainer = new SceneContainer()
                {
                    SceneType = SceneType.Location
                }
            });
            
            Assert.That(staff.firstLineCarColliders.enabled == staff.secondLineCarColliders.enabled,Is.EqualTo(false));
            
            Time.timeScale = 0;

            bool firstLineColliderCurrentState = staff.firstLineCarColliders.enabled;
            
            Time.timeScale = 1;
            
            // Yields frames until the manager's next tick changes the first line. This waits a
            // full changeLineInterval of game time and has no timeout of its own.
            while (staff.firstLineCarColliders.enabled == firstLineColliderCurrentState)
            {
                yield return null;
            }
            
            // After the tick the lines have swapped, and they must still be opposite.
            Assert.That(staff.firstLineCarColliders.enabled == staff.secondLineCarColliders.enabled,Is.EqualTo(false));
        }

        private void MockManagers()
        {
            MockLoadSceneManager();
            MockSectorManager();
        }
        
        private void MockLoadSceneManager()
        {
            ILoadSceneManager mockManager = TestUtils.Mock<ILoadSceneManager>();
            mockManager.When(manager => manager.AddListener<LoadSceneEvent>(Arg.Any<Action<SceneEventParametrs>>(),Arg.Any<EventContextType>()))
            .Do((info) =>
            {
                // Argument 0 of AddListener is the callback; keeping it lets the test call Prepare
                // directly.
                changeSceneAction = (Action<SceneEventParametrs>) info[0];
            });
        }
        
        private void MockSectorManager()
        {
            ISectorManager sectorManager = TestUtils.Mock<ISectorManager>();
            sectorManager.GetDynamicWorldCenter().Returns(info => Vector3.zero);
            sectorManager.GetSectorCount().Returns(1);
            // Assigns the test's list to the ref argument, so the manager's fill list becomes the
            // list that holds only sector 0.
            sectorManager.WhenForAnyArgs(x=>x.GetAllActiveSectors(ref activeSectors)).Do(x=> x[0] = activeSectors);
            sectorManager.IsInActiveSector(Arg.Any<Vector3>()).Returns(info=>sectorActive);
            // Every intersection maps to sector 0, the one sector reported active.
            sectorManager.GetSector(Arg.Any<Vector3>()).Returns(0);
        }
    }
}
