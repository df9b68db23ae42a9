/*
 * Play-mode tests for the pickup manager. Each test mocks the scene loading, player, database and
 * pool managers, loads a test scene, fires the captured scene-load callback and waits one real
 * second. It then counts PickupObject instances or checks their state and the calls made. The
 * player position mock reads the playerPosition field on every call, so a test moves the player by
 * changing that field and yielding a frame. The scene's spawners are expected to produce two
 * pickups, and creating a non-consumable pickup at (0, 25, 0) makes three.
 */
using System;
using System.Collections;
using NSubstitute;
using Brarorix.Injectro.Test.Integration;
using Brarorix.Top.Common.Database;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Common.TestHelpers;
using Brarorix.Top.Common.Weapon;
using Brarorix.Top.Global.LoadScene;
using Brarorix.Top.Global.Storage;
using Brarorix.Top.Mission.Pickups.Database;
using Brarorix.Top.Mission.Player;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.TestTools;
namespace Brarorix.Top.Mission.Pickups.Test
{
    public class PickupManagerTest : BaseLoadSceneForTest
    {
        /// <summary>
        /// Scene that the inherited LoadScene opens.
        /// </summary>
        protected override string SceneName => "PickupManagerTestScene";
        /// <summary>
        /// Read on every call of the player manager mock; each test resets it to the origin first.
        /// </summary>
        private Vector3 playerPosition = Vector3.zero;
        /// <summary>
        /// Listener that the code under test registers for LoadSceneEvent; invoking it runs that
        /// code as if the scene load event had fired.
        /// </summary>
        private Action<SceneEventParametrs> changeSceneAction;
        [UnityTest]
        public IEnumerator CreateConsumablePickupsFromSpawners()
        {
            playerPosition = Vector3.zero;
            MockManagers();
            yield return LoadScene();
            changeSceneAction.Invoke(new SceneEventParametrs());
            // One real second, unaffected by Time.timeScale, for the spawners to create their
            // pickups.
            yield return new WaitForSecondsRealtime(1);
            Assert.That(UnityEngine.Object.FindObjectsOfType<PickupObject>().Length, Is.EqualTo(2));
        }
        
        [UnityTest]
        public IEnumerator PickupsHideIfOutVision()
        {
            playerPosition = Vector3.zero;
            MockManagers();
            yield return LoadScene();
            changeSceneAction.Invoke(new SceneEventParametrs());
            yield return new WaitForSecondsRealtime(1);
            var pickupObjects = UnityEngine.Object.FindObjectsOfType<PickupObject>();
            Assert.That(pickupObjects.Length, Is.EqualTo(2));
            Assert.That(pickupObjects[0].gameObject.activeInHierarchy, Is.EqualTo(true));
            Assert.That(pickupObjects[1].gameObject.activeInHierarchy, Is.EqualTo(true));
            playerPosition = new Vector3(0, 1000 , 0);
            yield return null;
            Assert.That(pickupObjects[0].gameObject.activeInHierarchy, Is.EqualTo(false));
            Assert.That(pickupObjects[1].gameObject.activeInHierarchy, Is.EqualTo(false));
        }
        
        [UnityTest]
        public IEnumerator PickupsRemoveIfOutVision()
        {
            playerPosition = Vector3.zero;
            MockManagers();
            yield return LoadScene();
            changeSceneAction.Invoke(new SceneEventParametrs());
            yield return new WaitForSecondsRealtime(1);
            var pickupManager = context.GetBean<IPickupManager>();
            
            Vector3 pos = new Vector3(0, 25, 0);
            var quaternion = Quaternion.identity;
            // The name and count 10 are passed through, but the database mock returns the same
            // test info for any name.
            var createdID = pickupManager.CreatePickupNonConsumable("Pickup/Ammo/9mm", 10, pos, quaternion);
            
            Assert.That(pickupManager.IsContainsID(createdID), Is.EqualTo(true));
            
            Assert.That(UnityEngine.Object.FindObjectsOfType<PickupObject>().Length, Is.EqualTo(3));
            
            playerPosition = new Vector3(0, 1000 , 0);
            yield return null;
            
            Assert.That(pickupManager.IsContainsID(createdID), Is.EqualTo(false));
            playerPosition = new Vector3(0, 0 , 0);
            
            // The mocked pool destroys returned objects, and Unity finishes Destroy at the end of
            // the frame, which this extra frame allows for.
            yield return null;

            Assert.That(UnityEngine.Object.FindObjectsOfType<PickupObject>().Length, Is.EqualTo(2));

        }

        [UnityTest]
        public IEnumerator CreateNonConsumablePickups()
        {
            
            playerPosition = Vector3.zero;
            MockManagers();
            yield return LoadScene();
            changeSceneAction.Invoke(new SceneEventParametrs());
            yield return new WaitForSecondsRealtime(1);
            
            Assert.That(UnityEngine.Object.FindObjectsOfType<PickupObject>().Length, Is.EqualTo(2));
            
            var pickupManager = context.GetBean<IPickupManager>();
            Vector3 pos = new Vector3(0, 25, 0);
            var quaternion = Quaternion.identity;
            pickupManager.CreatePickupNonConsumable("Pickup/Ammo/9mm", 10, pos, quaternion);
            
            Assert.That(UnityEngine.Object.FindObjectsOfType<PickupObject>().Length, Is.EqualTo(3));
        }

        [UnityTest]
        public IEnumerator PlayerGetPickups()
        {
            playerPosition = Vector3.zero;

            var mock = TestUtils.Mock<IStorageManager>();
            
            
            MockManagers();
            yield return LoadScene();
            changeSceneAction.Invoke(new SceneEventParametrs());
            yield return new WaitForSecondsRealtime(1);
            
            var pickupManager = context.GetBean<IPickupManager>();
            Vector3 pos = new Vector3(0, 25, 0);
            var quaternion = Quaternion.identity;
            // Captured before the new pickup is created, so it holds only the two spawner pickups.
            var pickupStaticObjects = UnityEngine.Object.FindObjectsOfType<PickupObject>();
            pickupManager.CreatePickupNonConsumable("Pickup/Ammo/9mm", 10, pos, quaternion);

            playerPosition = pos;
            yield return null;

            for (int i = 0; i < pickupStaticObjects.Length; i++)
            {
                playerPosition = pickupStaticObjects[i].transform.position;
                yield return null;
            }
            
            // Received(3) demands exactly three calls with these arguments; all three pickups give
            // the same ammo because every name resolves to one test info.
            mock.Received(3).ChangeItemCount("Ammo/9mm", 10);
        }
        
        /// <summary>
        /// Sets up the mocks each test needs; the database lookups only work once the scene holding
        /// PickupManagerTestStaff is loaded.
        /// </summary>
        private void MockManagers()
        {
            var loadSceneManagerMock = TestUtils.Mock<ILoadSceneManager>();
            // Captures the first argument of AddListener<LoadSceneEvent> into changeSceneAction.
            loadSceneManagerMock.When(manager =>
                    manager.AddListener<LoadSceneEvent>(Arg.Any<Action<SceneEventParametrs>>(), Arg.Any<EventContextType>()))
                .Do(info => changeSceneAction = (Action<SceneEventParametrs>) info[0]);
            
            var playerManagerMock = TestUtils.Mock<IPlayerManager>();
            // Returns through a lambda, so each call sees the field's current value rather than
            // its value at setup.
            playerManagerMock.GetPlayerPosition().Returns(info => playerPosition);

            var databaseMock = TestUtils.Mock<IDatabaseManager>();
            // Any name returns the scene's test infos; FindObjectOfType runs on each call, not at
            // setup.
            databaseMock.GetInfo<PickupInfo>(Arg.Any<string>()).Returns(args => UnityEngine.Object.FindObjectOfType<PickupManagerTestStaff>().TestPickInfo);

            databaseMock.GetInfo<AmmoInfo>(Arg.Any<string>()).Returns(args => UnityEngine.Object.FindObjectOfType<PickupManagerTestStaff>().TestAmmoInfo);
            
            var pool = TestUtils.Mock<IPoolManager>();
            // Instantiates a fresh copy of the requested prefab, activates it, and calls Init on
            // each IInitable found in it or its children.
            pool.GetFromPool(Arg.Any<GameObject>()).Returns(args =>
            {
                var go = UnityEngine.Object.Instantiate(args[0] as GameObject);
                go.SetActive(true);
                var initableComponents = go.GetComponentsInChildren<IInitable>();
                foreach (var initable in initableComponents)
                {
                    initable.Init();
                }
                return go;
            });
            
            // Deactivates and detaches the object, calls DeInit on the IInitable components found,
            // destroys it, and reports success.
            pool.ReturnToPool(Arg.Any<GameObject>()).Returns(args =>
            {
                var go  = args[0] as GameObject;
                go.SetActive(false);
                go.transform.SetParent(null);
                var initableComponents = go.GetComponentsInChildren<IInitable>();
                foreach (var initable in initableComponents)
                {
                    initable.DeInit();
                }
                UnityEngine.Object.Destroy(go);
                return true;
            });
        }
    }
}
