/*
 * Play-mode tests load a dedicated scene and resolve ISectorManager from the injection context.
 * They check point-in-active-sector queries, sector indices, the neighbourhood of a sector, and
 * the activate and deactivate events raised after the main camera moves. Every test mocks the
 * camera manager before loading the scene so that both the follow target and the position report
 * Camera.main. Moving that camera 100 units left and then waiting past two seconds is what makes
 * the manager change its active sectors. Listener callbacks record sector ids or count hits into
 * fields on the fixture, and the asserts read those fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Brarorix.Injectro.Test.Integration;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.TestHelpers;
using Brarorix.Top.Mission.Camera;
using NUnit.Framework;
using NUnit.Framework.Internal;
using NSubstitute;
using UnityEngine;
using UnityEngine.TestTools;

namespace Brarorix.Top.Common.SectorManager.Test
{
    public class SectorManagerTest : BaseLoadSceneForTest
    {
        /// <summary>
        /// Sector under the dynamic world centre, captured before the camera moves; the counting
        /// callbacks compare event contents against offsets from it.
        /// </summary>
        private int curSector;
        private int activatedCount;
        private int deactivatedCount;

        /// <summary>
        /// Every sector id received by the activate and deactivate listeners, appended across all
        /// events.
        /// </summary>
        private List<int> sectorToActivate = new List<int>();
        private List<int> sectorToDeactivate = new List<int>();

        protected override string SceneName
        {
            get
            {
                return "SectorManagerTestScene";
            }
        }

        [UnityTest]
        public IEnumerator InSectorTest()
        {
            // The mock must exist before LoadScene; its answers are lambdas, so they read the
            // camera's current transform on each call rather than a value captured here.
            MockCameraManger();
            yield return LoadScene();
            var sectorManager = context.GetBean<ISectorManager>();
            var helper = UnityEngine.Object.FindObjectOfType<SectorManagerTestHelper>();
            var checkPointsCount = 3;
            // One expected answer per checkpoint, taken in the order the scene helper returns
            // them.
            var waitedResults = new[]
            {
                false, false, true
            };
            for (var i = 0; i < checkPointsCount; i++)
            {
                var point = helper.GetNextCheckPoint();
                Assert.That(sectorManager.IsInActiveSector(point), Is.EqualTo(waitedResults[i]));
            }

            // A point outside the grid must raise ArgumentException whose message contains "Out of
            // sector net", not return false.
            Assert.That(() => sectorManager.IsInActiveSector(helper.GetOutPoint()), Throws.TypeOf<ArgumentException>().And.Message.Contains("Out of sector net"));
        }

        [UnityTest]
        public IEnumerator GetSectorTest()
        {
            MockCameraManger();
            yield return LoadScene();
            var sectorManager = context.GetBean<ISectorManager>();
            var helper = UnityEngine.Object.FindObjectOfType<SectorManagerTestHelper>();
            // Expected sector index for each of the three checkpoints, in the helper's order.
            var waitedResults = new[]
            {
                99, 0, 45
            };
            for (int i = 0; i < 3; i++)
            {
                var point = helper.GetNextCheckPoint();
                Assert.That(sectorManager.GetSector(point), Is.EqualTo(waitedResults[i]));
            }

            Assert.That(() => sectorManager.GetSector(helper.GetOutPoint()), Throws.TypeOf<ArgumentException>().And.Message.Contains("Out of sector net"));

        }

        [UnityTest]
        public IEnumerator GetSectorAroundTest()
        {
            MockCameraManger();
            yield return LoadScene();
            var sectorManager = context.GetBean<ISectorManager>();
            // The neighbourhood of 22 includes 22 itself, nine ids in all, and reads as every id
            // within ±1 and ±10 of it; AreEquivalent ignores order.
            var waitedResults = new List<int>
            {
                11, 12, 13, 21, 22, 23, 31, 32, 33
            };
            List<int> result = new List<int>();
            sectorManager.GetAroundSectors(22, ref result);
            CollectionAssert.AreEquivalent(result, waitedResults);

        }

        [UnityTest]
        public IEnumerator CorrectSectorStatusChangeTest()
        {
            MockCameraManger();
            yield return LoadScene();
            var sectorManager = context.GetBean<ISectorManager>();
            sectorManager.AddListener<SectorActivateEvent>(WriteSectorsToActivate, EventContextType.Scene);
            sectorManager.AddListener<SectorDeactivateEvent>(WriteSectorsToDeactivate, EventContextType.Scene);
            // Here curSector is only recorded; these listeners store ids without comparing them to
            // it.
            curSector = sectorManager.GetSector(sectorManager.GetDynamicWorldCenter());
            List<int> firsIterationActiveSectors = new List<int>();
            List<int> secondIterationActiveSectors = new List<int>();

            sectorManager.GetAllActiveSectors(ref firsIterationActiveSectors);
            // The camera jumps 100 units left, and the 2.1 second wait gives the manager time to
            // react before the second snapshot.
            Camera.main.transform.position -= 100 * Vector3.right;

            yield return new WaitForSeconds(2.1f);
            sectorManager.GetAllActiveSectors(ref secondIterationActiveSectors);

            // Every deactivated id must have been active before the move and must be gone
            // afterwards.
            Assert.That(sectorToDeactivate, Is.SubsetOf(firsIterationActiveSectors));
            for (int i = 0; i < sectorToDeactivate.Count; i++)
            {
                Assert.That(secondIterationActiveSectors, Has.None.EqualTo(sectorToDeactivate[i]));
            }
            
            // Every activated id must be active after the move and must not have been active
            // before it.
            Assert.That(sectorToActivate, Is.SubsetOf(secondIterationActiveSectors));
            for (int i = 0; i < sectorToActivate.Count; i++)
            {
                Assert.That(firsIterationActiveSectors, Has.None.EqualTo(sectorToActivate[i]));
            }

        }

        private void WriteSectorsToActivate(SectorEventParametrs args)
        {
            sectorToActivate.AddRange(args.ReadOnlySectors);
        }
        
        private void WriteSectorsToDeactivate(SectorEventParametrs args)
        {
            sectorToDeactivate.AddRange(args.ReadOnlySectors);
        }

        [UnityTest]
        public IEnumerator SubscriptionTest()
        {
            MockCameraManger();
            yield return LoadScene();
            var sectorManager = context.GetBean<ISectorManager>();
            // The two callbacks count only events containing a particular neighbour of curSector.
            sectorManager.AddListener<SectorActivateEvent>(TestMethodForActivation, EventContextType.Scene);
            sectorManager.AddListener<SectorDeactivateEvent>(TestMethodForDeactivation, EventContextType.Scene);
            curSector = sectorManager.GetSector(sectorManager.GetDynamicWorldCenter());
            Camera.main.transform.position -= 100 * Vector3.right;

            yield return new WaitForSeconds(2.1f);
            // Exactly one activation event must contain curSector - 2 and exactly one deactivation
            // event must contain curSector + 1; with curSector 45 those ids are 43 and 46.
            Assert.That(activatedCount, Is.EqualTo(1));
            Assert.That(deactivatedCount, Is.EqualTo(1));

            // The centre is recomputed so that the second move would be judged against the new
            // position.
            curSector = sectorManager.GetSector(sectorManager.GetDynamicWorldCenter());

            // Once both listeners are removed, the second move must leave both counters at 1.
            sectorManager.RemoveListener<SectorActivateEvent>(TestMethodForActivation, EventContextType.Scene);
            sectorManager.RemoveListener<SectorDeactivateEvent>(TestMethodForDeactivation, EventContextType.Scene);
            Camera.main.transform.position -= 100 * Vector3.right;

            yield return new WaitForSeconds(1f);
            Assert.That(activatedCount, Is.EqualTo(1));
            Assert.That(deactivatedCount, Is.EqualTo(1));

        }

        private void MockCameraManger()
        {
            // The substitute answers through lambdas, so later camera moves show up in every call.
            var cameraManger = TestUtils.Mock<ICameraManager>();
            cameraManger.GetFollowTarget().Returns(info => Camera.main.transform);
            cameraManger.GetGameCameraPosition().Returns(info => Camera.main.transform.position);
        }

        private void TestMethodForActivation(SectorEventParametrs args)
        {
            if (args.ReadOnlySectors.Contains(curSector - 2))
                activatedCount++;
        }
        
        private void TestMethodForDeactivation(SectorEventParametrs args)
        {
            if (args.ReadOnlySectors.Contains(curSector + 1))
                deactivatedCount++;
        }
    }
}
