/*
 * Integration test for the melee target manager. It loads a scene and sets up NPC presenters on
 * instantiated models. It then stubs the NPC and pedestrian managers to return those presenters
 * through their ref dictionary parameters. Finally it checks how many targets are found at growing
 * radii around a player position. The mocks are created before the scene loads.
 */
using Brarorix.Injectro.Test.Integration;
using Brarorix.Top.Common.TestHelpers;
using NSubstitute;
using NUnit.Framework;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.TestTools;
using Brarorix.Top.Mission.NPC;
using Brarorix.Top.Mission.Pedestrian;

namespace Brarorix.Top.Mission.Player.Test
{
    public class MeleeTargetManagerTest : BaseLoadSceneForTest
    {
        private MeleeTargetManagerTestStuff testStuff;
        protected override string SceneName => "MeleeTargetManagerTestScene";

        /// <summary>
        /// Found in the scene lazily and cached, so it can only be used after LoadScene has
        /// finished.
        /// </summary>
        private MeleeTargetManagerTestStuff TestStuff
        {
            get
            {
                if (testStuff == null)
                    testStuff = Object.FindObjectOfType<MeleeTargetManagerTestStuff>();

                return testStuff;
            }
        }

        [UnityTest]
        public IEnumerator GetTargetsTest()
        {
            var npcManager = TestUtils.Mock<INPCManager>();
            var pedManager = TestUtils.Mock<IPedestrianManager>();

            yield return LoadScene();

            var presenters = new List<INPCPresenter>();

            for (var i = 0; i < TestStuff.Presenters.Length; i++)
            {
                var presenter = TestStuff.Presenters[i].GetComponent<INPCPresenter>();
                // Each presenter gets its own model copy, placed at the presenter's position and
                // rotation.
                var model = Object.Instantiate(TestStuff.Model, TestStuff.Presenters[i].transform.position, TestStuff.Presenters[i].transform.rotation);
                presenter.Setup(context, model, TestStuff.Avatar,0);
                presenters.Add(presenter);
            }

            // Presenters 0 and 1 count as NPCs and presenter 2 as a pedestrian, so the scene needs
            // at least three presenters.
            MockNPCs(npcManager, presenters.GetRange(0,2));
            MockPedestrians(pedManager, presenters.GetRange(2,1));

            var finder = context.GetBean<IMeleeTargetManager>();

            var list = new List<MeleeTargetnfo>();
            var pos = TestStuff.playerPos.position;

            // The same list is passed by ref to every query. The expected counts of 0, 1, 2 and 3
            // at radii 1, 5, 7 and 9 depend on where the scene places each presenter relative to
            // playerPos.
            finder.GetTargetsInRange(pos, 1, ref list);
            Assert.That(list.Count, Is.EqualTo(0));

            finder.GetTargetsInRange(pos, 5, ref list);
            Assert.That(list.Count, Is.EqualTo(1));

            finder.GetTargetsInRange(pos, 7, ref list);
            Assert.That(list.Count, Is.EqualTo(2));

            finder.GetTargetsInRange(pos, 9, ref list);
            Assert.That(list.Count, Is.EqualTo(3));
        }

        private void MockNPCs(INPCManager npcManager, List<INPCPresenter> presenters)
        {
            var tempDicionary = new Dictionary<int, INPCPresenter>();

            // The ref argument only identifies the call. The callback assigns a new dictionary to
            // info[0], which NSubstitute hands back to the caller through the ref parameter, keyed
            // 0 to n-1.
            npcManager.WhenForAnyArgs(m => m.GetPresentersForFight(ref tempDicionary))
                .Do(info =>
                {
                    info[0] = new Dictionary<int, INPCPresenter>();

                    for(int i = 0; i< presenters.Count; i++)
                    {
                        ((Dictionary<int, INPCPresenter>)info[0]).Add(i,presenters[i]);
                    }
                });
        }
        private void MockPedestrians(IPedestrianManager pedManager, List<INPCPresenter> presenters)
        {
            var tempDicionary = new Dictionary<int, INPCPresenter>();

            // Same ref-parameter stub as MockNPCs, but applied to the pedestrian manager's
            // GetPresenters.
            pedManager.WhenForAnyArgs(m => m.GetPresenters(ref tempDicionary))
                .Do(info =>
                {
                    info[0] = new Dictionary<int, INPCPresenter>();

                    for (int i = 0; i < presenters.Count; i++)
                    {
                        ((Dictionary<int, INPCPresenter>)info[0]).Add(i, presenters[i]);
                    }
                });
        }
    }
}
