/*
 * Play-mode integration tests for the smart car manager. Each test registers substitutes through
 * TestUtils.Mock before loading a dedicated scene. It then spawns cars at the spawn points held by
 * the scene's SmartCarManagerTestStaff and checks the outcome with scene queries and NSubstitute
 * call assertions. The sector substitute reads the sectorActive and activeSectors fields each time
 * it is called, so a test changes the simulated world just by reassigning them. The pool
 * substitute creates and destroys real objects instead of reusing them.
 */
using System.Collections;
using System.Collections.Generic;
using Brarorix.Top.Common.Database;
using Brarorix.Top.Common.Map;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Common.SectorManager;
using Brarorix.Top.Common.TestHelpers;
using Brarorix.Top.Global.Sound;
using Brarorix.Top.Global.VFX;
using Brarorix.Top.Mission.NPC;
using Brarorix.Top.Mission.Pathfinding;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.Police;
using Brarorix.Top.Mission.QuestManager;
using Brarorix.Top.Mission.RuntimeID;
using Brarorix.Top.Mission.TrafficManager;
using Brarorix.Top.Mission.UniversalDialing;
using Brarorix.Top.Mission.Vehicle.Car;
using Brarorix.Top.Mission.WaterManager;
using NSubstitute;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.TestTools;

namespace Brarorix.Top.Mission.SmartCars.Test
{
    public class SmartCarManagerTest : Injectro.Test.Integration.BaseLoadSceneForTest
    {
        private string testScene = "SmartCarManagerTestScene";
        protected override string SceneName => testScene;

        [UnityTest]
        public IEnumerator ChangeActiveSectors()
        {
            // Setup
            MockManagers();
            // Called after MockManagers so the scene's context is built with the substitutes
            // already registered.
            yield return LoadScene();
            StaffSetup();
            // Spawn
            sectorActive = true;
            var smartCarManager = context.GetBean<ISmartCarManager>();
            var staff = Object.FindObjectOfType<SmartCarManagerTestStaff>();
            for (int i = 0; i < staff.SpawnPositions.Length; i++)
            {
                smartCarManager.SpawnSmartCar("lolCar", new[] {"lolNpc"}, staff.SpawnPositions[i].position,
                    staff.SpawnPositions[i].rotation);
            }

            yield return new WaitForSecondsRealtime(5);
            var cars = Object.FindObjectsOfType<ComplexCarPresenter>();
            // Passes only if the scene has three spawn points and each spawn yields exactly one
            // presenter.
            Assert.That(cars.Length, Is.EqualTo(3));
            var activeCarsCount = cars.Length;

            // From here IsInActiveSector is false everywhere. GetSector still returns 0 while the
            // active list holds only 1, so no spawned car sits in an active sector and some should
            // be removed.
            sectorActive = false;
            activeSectors = new List<int> {1};
            yield return new WaitForSecondsRealtime(5);
            cars = Object.FindObjectsOfType<ComplexCarPresenter>();
            Assert.That(cars.Length, Is.LessThan(activeCarsCount));
        }

        
        [UnityTest]
        public IEnumerator CarEmitsParticleOnHit()
        {
            MockManagers();
            var vfxManager = TestUtils.Mock<IVFXManager>();
            yield return LoadScene();
            StaffSetup();

            var smartCarManager = context.GetBean<ISmartCarManager>();
            var staff = Object.FindObjectOfType<SmartCarManagerTestStaff>();
            var targetPos = new Vector3(-0.500000f, 1.500000f, 1f);
            var id1 = smartCarManager.SpawnSmartCar("lolCar", new[] {"lolNpc"}, staff.SpawnPositions[0].position, staff.SpawnPositions[0].rotation);
            
            // Id 0 is the first value the ID substitute hands out. A Simple hit must produce no
            // effect, and the following Bullet hit exactly one.
            smartCarManager.Hit(0, 999, 1, UniversalDialing.HitReceiver.DamageType.Simple, Vector3.zero, Vector3.forward);
            vfxManager.DidNotReceive().PlayEffect(Arg.Any<VFXParameters>());
            smartCarManager.Hit(0, 999, 1, UniversalDialing.HitReceiver.DamageType.Bullet, Vector3.zero, Vector3.forward);
            vfxManager.Received(1).PlayEffect(Arg.Any<VFXParameters>());
            
        }

        [UnityTest]
        public IEnumerator PassengersGetDamageInsideCar()
        {
            MockManagers();
            yield return LoadScene();
            StaffSetup();

            var carManager = context.GetBean<ISmartCarManager>();
            var staff = Object.FindObjectOfType<SmartCarManagerTestStaff>();
            var targetPos = new Vector3(-0.500000f, 1.500000f, 1f);

            // Full damage
            carManager.SpawnSmartCar("lolCar", new[] {"lolNpc"}, staff.SpawnPositions[0].position, staff.SpawnPositions[0].rotation);
            // The scene search assumes this is the only car and passenger so far.
            var car = Object.FindObjectOfType<ComplexCarPresenter>();
            var passenger = Object.FindObjectOfType<TransportNPCPresenter>();
            var target = new GameObject("Target");
            target.transform.SetParent(car.transform);
            target.transform.localPosition = targetPos;
            // The hit is placed at a point fixed in the car's local space and aimed at the
            // passenger. The car must still exist 0.1 s later; Unity's == reports destroyed
            // objects as null.
            carManager.Hit(0, 999, 1000, UniversalDialing.HitReceiver.DamageType.Simple, target.transform.position, (passenger.transform.position - target.transform.position));
            yield return new WaitForSecondsRealtime(0.1f);
            Assert.That(car==null, Is.False);
            
            yield return new WaitForSecondsRealtime(0.5f);
            
            carManager.SpawnSmartCar("lolCar",  new[] {"lolNpc"}, staff.SpawnPositions[0].position, staff.SpawnPositions[0].rotation);
            var firstCar = car;
            var firstPassenger = passenger;
            // The first car may still be alive, so the new car and passenger are picked as those
            // differing from the first ones.
            car = System.Array.Find(Object.FindObjectsOfType<ComplexCarPresenter>(), c => c != firstCar);
            passenger = System.Array.Find(Object.FindObjectsOfType<TransportNPCPresenter>(), p => p != firstPassenger);
            target = new GameObject("Target");
            target.transform.SetParent(car.transform);
            target.transform.localPosition = targetPos;
            // Id 2 is the third value from the incrementing ID substitute. The direction is pushed
            // strongly downward, and this time the car is expected to be destroyed.
            carManager.Hit(2, 999, 1000, UniversalDialing.HitReceiver.DamageType.Simple, target.transform.position, (passenger.transform.position - target.transform.position) +  Vector3.down * 100);
            yield return new WaitForSecondsRealtime(0.1f);
            Assert.That(car==null, Is.True);
        }

        [UnityTest]
        public IEnumerator SmartCarSoundWorks()
        {
            MockManagers();
            yield return LoadScene();

            var smartCarManager = context.GetBean<ISmartCarManager>();
            var soundManager = context.GetBean<ISoundManager>();
            var staff = Object.FindObjectOfType<SmartCarManagerTestStaff>();
            var id1 = smartCarManager.SpawnSmartCar("lolCar", new[] {"lolNpc"}, staff.SpawnPositions[0].position, staff.SpawnPositions[0].rotation);
            // Exactly one Play of the car info's engine sound at volume 1 is expected on spawn.
            // Removing control must then cause two Stop calls with any handle.
            soundManager.Received(1).Play(staff.TestInfo.TrafficEngineSound, Arg.Any<Transform>(), 1f);
            smartCarManager.RemoveVehicleControl(id1);
            soundManager.Received(2).Stop(Arg.Any<int>());
        }

        [UnityTest]
        public IEnumerator GoToPlayerAndDropPassangers()
        {
            MockManagers();
            // Counts every TakeControllAboveNPC call. The count is zeroed again after loading, so
            // takeovers during scene setup are not counted.
            TestUtils.Mock<INPCManager>().When(m =>
                m.TakeControllAboveNPC(Arg.Any<GameObject>(), Arg.Any<NPCStatus>())).Do(info => smartNPCCount++);
            sectorActive = true;
            activeSectors = new List<int> {0};
            yield return LoadScene();
            smartNPCCount = 0;
            StaffSetup();
            // Check no NPC with smartNPC
            Assert.That(smartNPCCount, Is.EqualTo(0));
            var smartCarManager = context.GetBean<ISmartCarManager>();
            var staff = Object.FindObjectOfType<SmartCarManagerTestStaff>();
            for (int i = 0; i < staff.SpawnPositions.Length; i++)
            {
                smartCarManager.SpawnSmartCar("lolCar",  new[] {"lolNpc"}, staff.SpawnPositions[i].position, staff.SpawnPositions[i].rotation);
            }

            // The 10 s real-time wait lets the cars act before at least one NPC takeover is
            // required.
            yield return new WaitForSecondsRealtime(10);
            Assert.That(smartNPCCount, Is.GreaterThan(0));
        }


        /// <summary>
        /// Reset to 0 by MockIDManager, so each test's ids start again from 0.
        /// </summary>
        private int idIncrement;
        private int smartNPCCount;
        /// <summary>
        /// These are read by the sector substitute at call time, not copied when it is set up.
        /// </summary>
        private List<int> activeSectors = new List<int> {0};
        private bool sectorActive = true;

        private void MockManagers()
        {
            MockPoolManager();
            MockIDManager();
            MockSectorManager();
            MockDataBaseManager();
            MockPlayerManager();
            MockPoliceManager();
        }

        private void MockPoliceManager()
        {
            var mock = TestUtils.Mock<IPoliceManager>();
            // Maximum stars and a player always in radius.
            mock.CurrentCriminalStars().Returns(x => 999);
            mock.PlayerInSearchRadius().Returns(x => true);
        }

        private void MockPlayerManager()
        {
            var mock = TestUtils.Mock<IPlayerManager>();
            // The position is looked up on every call, so it needs the loaded scene's staff object
            // to exist.
            mock.GetPlayerPosition().Returns(x => Object.FindObjectOfType<SmartCarManagerTestStaff>().PlayerPosition.position);
            mock.GetPlayerHP().Returns(x => 100);
        }

        private void MockDataBaseManager()
        {
            var mock = TestUtils.Mock<IDatabaseManager>();
            // Any id returns the staff's single CarInfo or NPCInfo, so the "lolCar" and "lolNpc"
            // keys are arbitrary.
            mock.GetInfo<CarInfo>(Arg.Any<string>()).Returns(args => Object.FindObjectOfType<SmartCarManagerTestStaff>().TestInfo);
            mock.GetInfo<NPCInfo>(Arg.Any<string>()).Returns(args => Object.FindObjectOfType<SmartCarManagerTestStaff>().TestNpCinfo);
        }

        private void StaffSetup()
        {
            // Puts physics and scaled time back to normal speed. The tests' WaitForSecondsRealtime
            // waits ignore timeScale either way.
            Time.timeScale = 1;
        }

        private void MockSectorManager()
        {
            var mockSectorMng = TestUtils.Mock<ISectorManager>();
            mockSectorMng.GetDynamicWorldCenter().Returns(x => Vector3.zero);
            mockSectorMng.GetSectorCount().Returns(1);
            // GetAllActiveSectors takes a ref argument, so the callback writes the field's list
            // into argument 0 and the caller ends up holding that same list.
            mockSectorMng.WhenForAnyArgs(x => x.GetAllActiveSectors(ref activeSectors))
                .Do(x => { x[0] = activeSectors; });
            mockSectorMng.IsInActiveSector(Arg.Any<Vector3>()).Returns(info => sectorActive);
            mockSectorMng.GetSector(Arg.Any<Vector3>()).Returns(0);
        }

        private void MockIDManager()
        {
            var mockMng = TestUtils.Mock<IRuntimeGeneratorID>();
            idIncrement = 0;
            // Post-increment hands out 0, 1, 2 and so on, one per call.
            mockMng.GetUniqueID().Returns(info => idIncrement++);
        }

        private void MockPoolManager()
        {
            var mockPool = TestUtils.Mock<IPoolManager>();
            // Each request makes a fresh clone, activates it, then calls Init on every IInitable
            // that is active in its hierarchy.
            mockPool.GetFromPool(Arg.Any<GameObject>()).Returns(args =>
            {
                var go = Object.Instantiate(args[0] as GameObject);
                go.SetActive(true);
                foreach (var initable in go.GetComponentsInChildren<IInitable>())
                {
                    initable.Init();
                }
                
                return go;
            });
            mockPool.GetFromPool(Arg.Any<GameObject>(), Arg.Any<Vector3>(),
                Arg.Any<Quaternion>()).Returns(args =>
            {
                var go = Object.Instantiate(args[0] as GameObject, (Vector3)args[1], (Quaternion)args[2]);
                go.SetActive(true);
                foreach (var initable in go.GetComponentsInChildren<IInitable>())
                {
                    initable.Init();
                }

                return go;
            });

            mockPool.ReturnToPool(Arg.Any<GameObject>()).Returns(args =>
            {
                var go = args[0] as GameObject;
                go.SetActive(false);
                go.transform.SetParent(null);
                // includeInactive is needed because the object was just deactivated. Without it no
                // child component would be found and DeInit would be skipped.
                foreach (var initable in go.GetComponentsInChildren<IInitable>(true))
                {
                    initable.DeInit();
                }

                // Убираем, чтобы избежать утечки памяти, она в тестах не помогает
                Object.Destroy(go);

                // Always reports success.
                return true;
            });
        }
    }
}
