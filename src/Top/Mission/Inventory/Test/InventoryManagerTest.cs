/*
 * Play-mode inventory manager tests that run against a scene containing StuffDb and
 * StuffRangeWeapon objects. MockStorageManager stubs item counts and serves equipped items from
 * listEquippedInfo, which tests fill after LoadScene. Shooting tests wait once if the manager is
 * not yet ready to shoot, then empty the clip with DecreaseAmmo. The repair kit test captures the
 * input callback and the storage listeners so it can drive UsableRepairKit directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NSubstitute;
using NUnit.Framework;
using Brarorix.Top.Common.Database;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.Input;
using Brarorix.Top.Common.TestHelpers;
using Brarorix.Top.Common.Weapon;
using Brarorix.Top.Global.Preference;
using Brarorix.Top.Global.Storage;
using Brarorix.Injectro.Test.Integration;
using Brarorix.Top.Mission.Actor;
using NSubstitute.Core;
using UnityEngine;
using UnityEngine.TestTools;
using Object = UnityEngine.Object;

namespace Brarorix.Top.Mission.Inventory.Test
{
    public class InventoryManagerTest : BaseLoadSceneForTest
    {
        protected override string SceneName => "InventoryManagerTestScene";

        private List<IInfo> listInfo;
        /// <summary>
        /// Read by the GetAllItems stub each time it is called, so reassigning or filling this
        /// field after the scene loads changes what later calls receive.
        /// </summary>
        private List<IInfo> listEquippedInfo = new List<IInfo>();

        /// <summary>
        /// Called before LoadScene so the scene's injection picks up the mock.
        /// </summary>
        private void MockStorageManager()
        {
            var storageManager = TestUtils.Mock<IStorageManager>();

            // Hands back the listEquippedInfo field through the ref argument, whatever is passed in.
            storageManager.WhenForAnyArgs(x => x.GetAllItems(ref listInfo))
                .Do(x => { x[0] = listEquippedInfo; });

            // Counts are stubbed per item id; any other id returns NSubstitute's default of 0.
            storageManager.GetItemCount("Ammo/9mm")
                .Returns(11);

            storageManager.GetItemCount("Currency/Money")
                .Returns(1000);
            
            storageManager.GetItemCount("Ammo/5.56mm")
                .Returns(30);
        }
        
        [UnityTest]
        public IEnumerator IsAvailableToShoot_Test()
        {
            MockStorageManager();
            
            yield return LoadScene();
            
            var stuffDb = Object.FindObjectOfType<StuffDb>();
            var stuffWeapon = Object.FindObjectOfType<StuffRangeWeapon>();

            listEquippedInfo = new List<IInfo>();
            listEquippedInfo.AddRange(stuffDb.ClothesInfos);
            listEquippedInfo.Add(stuffWeapon.TestRangeWeapon);

            var inventoryManager = context.GetBean<IInventoryManager>();

            // If the manager is not ready yet, waits 1.5 seconds once before the assertion.
            if (!inventoryManager.IsAvailableToShoot())
            {
                yield return new WaitForSeconds(1.5f);
            }

            Assert.That(inventoryManager.IsAvailableToShoot(), Is.True);
            
            // Clears the shared field so a later test in the fixture does not start with this
            // test's items.
            listEquippedInfo.Clear();
        }

        [UnityTest]
        public IEnumerator DecreaseAmmo_Test()
        {
            MockStorageManager();

            yield return LoadScene();

            var stuffDb = Object.FindObjectOfType<StuffDb>();
            var inventoryManager = context.GetBean<IInventoryManager>();
            // The cast assumes that the current weapon is a range weapon.
            var rangeWeaponInfo = (IRangeWeapon)inventoryManager.GetCurrentWeapon();

            if (!inventoryManager.IsAvailableToShoot())
            {
                yield return new WaitForSeconds(1.5f);
            }

            // Fires one shot fewer than the clip holds, so one round is left and shooting stays
            // available. The single DecreaseAmmo below then empties the clip.
            for (var i = 0; i < rangeWeaponInfo.CartridgeClipSize - 1; i++)
            {
                inventoryManager.DecreaseAmmo();
            }

            Assert.That(inventoryManager.IsAvailableToShoot(), Is.True);

            inventoryManager.DecreaseAmmo();

            Assert.That(inventoryManager.IsAvailableToShoot(), Is.False);
        }

        [UnityTest]
        public IEnumerator Reloading_Test()
        {
            MockStorageManager();

            yield return LoadScene();

            var stuffDb = Object.FindObjectOfType<StuffDb>();
            var testStuffRangeWeapon = Object.FindObjectOfType<StuffRangeWeapon>();

            listEquippedInfo = new List<IInfo>();
            listEquippedInfo.AddRange(stuffDb.ClothesInfos);
            listEquippedInfo.Add(testStuffRangeWeapon.TestRangeWeapon);
            // Puts 10 rounds in the clip so that the loop of 10 DecreaseAmmo calls below empties
            // it.
            testStuffRangeWeapon.TestRangeWeapon.CartridgeAmmo = 10;

            var inventoryManager = context.GetBean<IInventoryManager>();

            if (!inventoryManager.IsAvailableToShoot())
            {
                yield return new WaitForSeconds(1.5f);
            }

            for (var i = 0; i < 10; i++)
            {
                inventoryManager.DecreaseAmmo();
            }

            Assert.That(inventoryManager.IsAvailableToShoot(), Is.False);
            
            // Waits long enough for a reload to refill the clip from the stubbed storage ammo.
            yield return new WaitForSeconds(5f);
            
            Assert.That(inventoryManager.IsAvailableToShoot(), Is.True);
            
            // Resets the clip count that was changed above.
            testStuffRangeWeapon.TestRangeWeapon.CartridgeAmmo = 10;
            listEquippedInfo.Clear();
        }

        [UnityTest]
        public IEnumerator RepairKit_Test()
        {
            // Callbacks the code under test registers are captured here so the test can invoke
            // them.
            Action<float> useRepairKitAction = default;
            var storageListeners = new List<Action<StorageEventParametrs>>();
            var vehicleHP = 100f;

            // Stores the action subscribed to the repair kit input so the test can fire it like a
            // key press.
            TestUtils.Mock<IInputManager>().When(x =>
            {
                x.SubscribeToInputEvent(InputType.UseRepaitKit, Arg.Any<Action<float>>(),
                    Arg.Any<bool>());
            }).Do(info => { useRepairKitAction = (info[1] as Action<float>); });

            var playerActorWithVehicle = Substitute.For<IPlayerActorWithVehicle>();

            playerActorWithVehicle.IsVehicleInited().Returns(true);
            // The lambda reads the local variable on every call, so later assignments to vehicleHP
            // are seen by the item.
            playerActorWithVehicle.GetVehicleHP().Returns(info => vehicleHP);
            playerActorWithVehicle.GetVehicleMaxHP().Returns(100);
            playerActorWithVehicle.IsVehicleAlive().Returns(true);
            // Simulates repair by adding the amount and clamping to 0..100, which matches the
            // stubbed max HP.
            playerActorWithVehicle.When(x => x.RepairVehicle(Arg.Any<float>())).Do(info =>
            {
                vehicleHP += (float)info[0];

                vehicleHP = Mathf.Clamp(vehicleHP, 0, 100);
            });

            // Hands back the vehicle-owning actor through the out argument and reports that the
            // current actor has a vehicle.
            TestUtils.Mock<ICurrentActorProcessor>().IsCurrentActorHasVehicle(out _).Returns(info =>
            {
                info[0] = playerActorWithVehicle;

                return true;
            });

            var storage = TestUtils.Mock<IStorageManager>();

            // Every item id reports a count of 1, so the repair kit starts with a count of 1.
            storage.GetItemCount(Arg.Any<string>()).Returns(1);
            // Collects the storage change listeners so the test can broadcast a count change
            // itself.
            storage.When(x => x.AddListener<StorageChangeCountEvent>(Arg.Any<Action<StorageEventParametrs>>(),
                    Arg.Any<EventContextType>()))
                .Do(info => storageListeners.Add((Action<StorageEventParametrs>)info[0]));

            // Turns on automatic use of consumables.
            TestUtils.Mock<IPreferenceManager>().LoadValue("AutoUseConsumables", Arg.Any<bool>()).Returns(true);

            yield return LoadScene();

            // At full HP, automatic use must not repair the vehicle.
            Assert.That(vehicleHP, Is.EqualTo(100));

            vehicleHP = 80f;

            // Manual use at 80 HP adds 50 (matching the +50 checked below), and the clamp caps the
            // result at 100.
            useRepairKitAction(1);

            Assert.That(vehicleHP, Is.EqualTo(100));

            vehicleHP = 40f;

            // Within 0.2 seconds automatic use fires at 40 HP and repairs 50, giving 90.
            yield return new WaitForSeconds(0.2f);

            Assert.That(vehicleHP, Is.EqualTo(40 + 50));

            // Broadcasts that the repair kit count dropped to 0.
            var storageParametrs = new StorageEventParametrs
            {
                ItemId = "Item/RepairKit",
                NewValue = 0
            };

            foreach (var listener in storageListeners)
            {
                listener(storageParametrs);
            }

            useRepairKitAction(1);

            // HP stays at 90, so no kit is used once the count is 0.
            Assert.That(vehicleHP, Is.EqualTo(90));
        }
    }
}
