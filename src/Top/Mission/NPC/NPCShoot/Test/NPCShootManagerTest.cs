/*
 * Play-mode tests for the NPC shoot manager. Each test loads a test scene and replaces the
 * universal dialer with a mock that routes hit reports to NPCShootManagerTestStuff. It then fires
 * a configured weapon and checks per-target hit counts, ammo and recharge state. The weapon and
 * target arrays are indexed per test, so each test depends on how the scene orders them.
 */
using System.Collections;
using Brarorix.Top.Common.TestHelpers;
using Brarorix.Top.Common.Weapon;
using Brarorix.Top.Mission.UniversalDialing;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using NSubstitute;
using UnityEngine;
using UnityEngine.TestTools;
using NUnit.Framework;

namespace Brarorix.Top.Mission.NPC.NPCShoot.Test
{
    public class NPCShootManagerTest : Injectro.Test.Integration.BaseLoadSceneForTest
    {
        private NPCShootManagerTestStuff testStuff;

        protected override string SceneName => "NPCShootManagerTestScene";

        /// <summary>
        /// The object is found lazily, and the lookup is retried while it is null, because the
        /// object exists only after the scene has loaded.
        /// </summary>
        private NPCShootManagerTestStuff TestStuff
        {
            get
            {
                if (testStuff == null)
                {
                    testStuff = Object.FindObjectOfType<NPCShootManagerTestStuff>();
                }

                return testStuff;
            }
        }

        [UnityTest]
        public IEnumerator Shoot_Test()
        {
            // Mocks are set up before LoadScene so they are in place when the scene and its
            // context come up.
            MockManagers();
            yield return LoadScene();
            var npcShootManager = context.GetBean<INPCShootManager>();
            var weapon = TestStuff.Weapons[0];
            var npcWeaponConfig = new NPCWeaponConfig()
            {
                Weapon = weapon,
                ExistingAmmo = 10,
                CartridgeAmmo = weapon.CartridgeClipSize
            };
            // The loop fires once at each of the first four targets, a quarter second apart. Each
            // shot starts at the origin and travels along the normalized direction to its target.
            for (int i = 0; i < 4; i++)
            {
                var target = TestStuff.Targets[i].hittable;
                npcShootManager.NPCShoot(666, npcWeaponConfig, TestStuff.transform, Vector3.zero,
                    target.transform.position.normalized);
                yield return new WaitForSeconds(0.25f);
            }

            Assert.That(TestStuff.Targets[0].hitCount, Is.EqualTo(1));
            Assert.That(TestStuff.Targets[1].hitCount, Is.EqualTo(1));
            Assert.That(TestStuff.Targets[2].hitCount, Is.EqualTo(1));
            Assert.That(TestStuff.Targets[3].hitCount, Is.EqualTo(0));
        }

        [UnityTest]
        public IEnumerator AmmoChange_And_Recharge_Test()
        {
            MockManagers();
            yield return LoadScene();
            var npcShootManager = context.GetBean<INPCShootManager>();
            var weapon = TestStuff.Weapons[1];
            var npcWeaponConfig = new NPCWeaponConfig()
            {
                Weapon = weapon,
                ExistingAmmo = 2,
                CartridgeAmmo = weapon.CartridgeClipSize
            };
            // Weapon 1 must have a one-round clip, so a single shot empties the cartridge.
            Assert.That(npcWeaponConfig.CartridgeAmmo, Is.EqualTo(1));
            npcShootManager.NPCShoot(666, npcWeaponConfig, TestStuff.transform, Vector3.zero,
                TestStuff.Targets[0].hittable.transform.position.normalized);
            // These checks run before any yield, so the hit and the ammo drop happen inside the
            // NPCShoot call and recharge has not yet started.
            Assert.That(TestStuff.Targets[0].hitCount, Is.EqualTo(1));
            Assert.That(npcWeaponConfig.CartridgeAmmo, Is.EqualTo(0));
            Assert.That(npcWeaponConfig.RechargeStartTime, Is.EqualTo(-1));
            yield return new WaitForSeconds(0.25f);
            // After 0.25 s the empty cartridge is recharging and shooting is blocked. After
            // another 0.25 s it is loaded again, the start time is back to -1, and one round has
            // moved out of ExistingAmmo, taking it from 2 to 1.
            Assert.That(npcShootManager.IsAvailableToShoot(npcWeaponConfig), Is.False);
            Assert.That(npcWeaponConfig.RechargeStartTime, Is.Not.EqualTo(-1));
            yield return new WaitForSeconds(0.25f);
            Assert.That(npcShootManager.IsAvailableToShoot(npcWeaponConfig), Is.True);
            Assert.That(npcWeaponConfig.RechargeStartTime, Is.EqualTo(-1));
            Assert.That(npcWeaponConfig.ExistingAmmo, Is.EqualTo(1));
        }

        [UnityTest]
        public IEnumerator ScatterTest()
        {
            MockManagers();
            yield return LoadScene();
            var npcShootManager = context.GetBean<INPCShootManager>();
            var weapon = TestStuff.Weapons[2];
            var npcWeaponConfig = new NPCWeaponConfig()
            {
                Weapon = weapon,
                ExistingAmmo = 30,
                CartridgeAmmo = weapon.CartridgeClipSize
            };
            // The loop fires at target 4 whenever shooting is allowed, for about one second. Hits
            // on target 5 as well show that the shots spread.
            var timeStart = Time.time;
            do
            {
                if (npcShootManager.IsAvailableToShoot(npcWeaponConfig))
                {
                    npcShootManager.NPCShoot(1, npcWeaponConfig, TestStuff.transform, Vector3.zero,
                        TestStuff.Targets[4].hittable.transform.position);
                }

                yield return new WaitForEndOfFrame();
            } while (Time.time - timeStart <= 1);

            Assert.That(TestStuff.Targets[4].hitCount, Is.GreaterThan(0));
            Assert.That(TestStuff.Targets[5].hitCount, Is.GreaterThan(0));
        }

        [UnityTest]
        public IEnumerator FireRateTest()
        {
            MockManagers();
            yield return LoadScene();
            var npcShootManager = context.GetBean<INPCShootManager>();
            var weapon = TestStuff.Weapons[3];
            var npcWeaponConfig = new NPCWeaponConfig()
            {
                Weapon = weapon,
                ExistingAmmo = 30,
                CartridgeAmmo = weapon.CartridgeClipSize
            };
            var timeStart = Time.time;
            do
            {
                if (npcShootManager.IsAvailableToShoot(npcWeaponConfig))
                {
                    npcShootManager.NPCShoot(1, npcWeaponConfig, TestStuff.transform, Vector3.zero,
                        TestStuff.Targets[0].hittable.transform.position);
                }

                yield return new WaitForEndOfFrame();
            } while (Time.time - timeStart <= 1);

            // Nine to eleven hits in about one second means roughly ten shots per second from
            // weapon 3, with one either way allowed for frame timing.
            Assert.That(TestStuff.Targets[0].hitCount, Is.InRange(9, 11));
        }

        private void MockManagers()
        {
            MockUniversalDialer();
        }

        private void MockUniversalDialer()
        {
            // Returns gets a lambda so TestStuff is looked up when Dial is called after the scene
            // has loaded, not earlier while it is still absent. Every int argument gets the same
            // receiver.
            var global = TestUtils.Mock<IUniversalDialer>();
            global.Dial<IHitReceiverManager>(Arg.Any<int>())
                .Returns(arg => TestStuff);
        }
    }
}
