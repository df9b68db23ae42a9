/*
 * Two play-mode tests run against a loaded scene, with a mocked ID generator that returns 1, 2, 3
 * and so on. The first test checks how registrations split, merge, expire and reset battlefields.
 * The second checks that objects found by the overlap query get dialed.
 */
using System.Collections;
using Brarorix.Injectro.Test.Integration;
using Brarorix.Top.Common.TestHelpers;
using Brarorix.Top.Mission.RuntimeID;
using Brarorix.Top.Mission.UniversalDialing;
using NSubstitute;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.TestTools;

namespace Brarorix.Top.Mission.Battlefield.Test
{
    public class BattlefieldManagerTest : BaseLoadSceneForTest
    {
        protected override string SceneName => "BattlefieldManagerTestScene";

        private int id;

        [UnityTest]
        public IEnumerator Combine_Sources_And_Battlefields()
        {
            CreateMocks();
            yield return LoadScene();
            Time.timeScale = 5;

            IBattlefieldManager battlefieldManager = context.GetBean<IBattlefieldManager>();

            // Unit spheres five apart do not touch, so each one gets its own battlefield.
            battlefieldManager.RegisterSource(0, BfSourceType.NPCShoot, Vector3.zero, 1);
            battlefieldManager.RegisterSource(1, BfSourceType.NPCShoot, new Vector3(5, 0, 0), 1);
            battlefieldManager.RegisterSource(2, BfSourceType.NPCShoot, new Vector3(-5, 0, 0), 1);
            
            Assert.That(battlefieldManager.GetBattlefieldsCount(), Is.EqualTo(3));
            
            battlefieldManager.RegisterSource(0, BfSourceType.NPCShoot, Vector3.zero, 1);
            // Source 1 at 1.5 now touches source 0 (1.5 <= 2), so it moves there and its emptied
            // battlefield is deleted. PlayerShootHit is not a single type, so creator 2 gets a
            // second source at -10 and a new battlefield, which brings the count back to three.
            battlefieldManager.RegisterSource(1, BfSourceType.NPCShoot, new Vector3(1.5f, 0, 0), 1);
            battlefieldManager.RegisterSource(2, BfSourceType.NPCShoot, new Vector3(-5, 0, 0), 1);
            battlefieldManager.RegisterSource(2, BfSourceType.PlayerShootHit, new Vector3(-10, 0, 0), 1);
            
            Assert.That(battlefieldManager.GetBattlefieldsCount(), Is.EqualTo(3));
            
            // Two scaled seconds exceed SourceLifeTime, so every source expires and every emptied
            // battlefield is removed.
            yield return new WaitForSeconds(2f);
            
            Assert.That(battlefieldManager.GetBattlefieldsCount(), Is.EqualTo(0));
            
            battlefieldManager.RegisterSource(0, BfSourceType.NPCShoot, Vector3.zero, 1);
            // Source 1 at distance 2 just touches source 0, which makes the sphere centre (1,0,0)
            // with radius 2. Source 2 at -2 is then 3 <= 2 + 1 away, so it joins the same
            // battlefield.
            battlefieldManager.RegisterSource(1, BfSourceType.NPCShoot, new Vector3(2, 0, 0), 1);
            battlefieldManager.RegisterSource(2, BfSourceType.NPCShoot, new Vector3(-2, 0, 0), 1);
            
            Assert.That(battlefieldManager.GetBattlefieldsCount(), Is.EqualTo(1));
            
            battlefieldManager.ResetAllBattlefields();
            
            Assert.That(battlefieldManager.GetBattlefieldsCount(), Is.EqualTo(0));
            
            Time.timeScale = 1;
        }

        [UnityTest]
        public IEnumerator Dial_With_Objects()
        {
            CreateMocks();
            yield return LoadScene();
            yield return new WaitForSeconds(0.1f);
            
            IUniversalDialer dialer = context.GetBean<IUniversalDialer>();
            IBattlefieldManager battlefieldManager = context.GetBean<IBattlefieldManager>();
            
            battlefieldManager.RegisterSource(0, BfSourceType.NPCShoot, Vector3.zero, 5);
            
            yield return new WaitForSeconds(0.2f);
            
            // Every TestObjectWithID reports ID 0, so each collider hit on each processed tick
            // dials ID 0; the expected four depends on the scene's objects and the ticks that fit
            // in the wait.
            dialer.Received(4).Dial<IBattlefieldReact>(0);
        }

        private void CreateMocks()
        {
            IRuntimeGeneratorID runtimeGeneratorID = TestUtils.Mock<IRuntimeGeneratorID>();
            // The pre-increment makes the first generated battlefield ID 1.
            runtimeGeneratorID.GetUniqueID().Returns(info => ++id);
        }
    }
}
