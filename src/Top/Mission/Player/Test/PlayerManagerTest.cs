/*
 * Integration tests for the player manager, each loading a test scene after registering
 * substitutes for the pool, inventory and database managers. They check position tracking, damage,
 * healing and death, switching between player presenters, and armor absorbing part of each hit.
 * The pool substitute creates real instances, and the inventory substitute reads the current
 * weapon from a data component in the scene.
 */
using System.Collections;
using System.Collections.Generic;
using Brarorix.Injectro.Core;
using Brarorix.Injectro.Test.Integration;
using Brarorix.Top.Common;
using Brarorix.Top.Common.Clothes;
using Brarorix.Top.Common.Database;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Common.TestHelpers;
using Brarorix.Top.Common.Weapon;
using Brarorix.Top.Global.Ads;
using Brarorix.Top.Global.LoadScene;
using Brarorix.Top.Global.Preference;
using Brarorix.Top.Global.Shop;
using Brarorix.Top.Global.Sound;
using Brarorix.Top.Global.TimeTracking;
using Brarorix.Top.Mission.Camera;
using HitReceiver = Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using Brarorix.Top.Mission.CommonGameUI;
using Brarorix.Top.Mission.Inventory;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.UniversalDialing;
using NSubstitute;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.TestTools;

namespace Brarorix.Top.Mission.Player.Test
{
    public class PlayerManagerTest : BaseLoadSceneForTest
    {
        protected override string SceneName => "PlayerManagerTestScene";
        [UnityTest]
        public IEnumerator Track_Player_Position()
        {
            Mocks();
            yield return LoadScene();
            
            var tr = context.GetBean<IGameplayTrackingManager>();
            // The tracking bean is checked as a substitute: it must have received some position,
            // and never the zero vector.
            tr.Received().PlayerPosition(Arg.Any<Vector3>());
            tr.DidNotReceive().PlayerPosition(Vector3.zero);
        }

        [UnityTest]
        public IEnumerator Change_HP_And_Die()
        {
            Mocks();
            yield return LoadScene();
            var PM = context.GetBean<IPlayerManager>();
            
            //Basic values
            Assert.That(PM.GetPlayerHP(), Is.EqualTo(100));
            Assert.That(PM.IsAlive, Is.EqualTo(true));
            
            //take Damage
            PM.Hit(PM.GetPlayerID(),666, 20, HitReceiver.DamageType.Simple, Vector3.zero, Vector3.zero);
            // The starting 100 HP minus the 20 damage from the hit above.
            Assert.That(PM.GetPlayerHP(), Is.EqualTo(100-20));
            
            //heal
            PM.HealPlayer(10);
            // Healing 10 after the hit should give 90.
            Assert.That(PM.GetPlayerHP(), Is.EqualTo(100-20+10));
            
            //get overkill damage
            PM.Hit(PM.GetPlayerID(),666, 1000, HitReceiver.DamageType.Simple, Vector3.zero, Vector3.zero);
            // Damage far above the remaining HP must leave the player dead.
            Assert.That(PM.IsAlive, Is.EqualTo(false));
            
            // Sets the global time scale back to 1 before the next test.
            Time.timeScale = 1;
        }

        [UnityTest]
        public IEnumerator Change_Presenter()
        {
            Mocks();
            yield return LoadScene();
            var PM = context.GetBean<IPlayerManager>();
            
            //Basic values
            Assert.That(PM.GetCurrentPlayerPresenter().GetRigidbody(), Is.Not.Null);
            
            //change player presenter
            PM.GetPlayerPresenter<SimplePlayerPresenter>();
            // The simple presenter is expected to have no rigidbody, and switching back to the
            // complex one brings it back.
            Assert.That(PM.GetCurrentPlayerPresenter().GetRigidbody(), Is.Null);
            PM.GetPlayerPresenter<ComplexPlayerPresenter>();
            Assert.That(PM.GetCurrentPlayerPresenter().GetRigidbody(), Is.Not.Null);
            
            Time.timeScale = 1;
        }

        [UnityTest]
        public IEnumerator Armor_Reduce_Damage()
        {
            Mocks();
            yield return LoadScene();
            var PM = context.GetBean<IPlayerManager>();

            PM.AddArmor(100);
            //Basic values
            Assert.That(PM.GetPlayerHP(), Is.EqualTo(100));
            Assert.That(PM.GetPlayerArmor(), Is.EqualTo(100));
            
            //take Damage
            PM.Hit(0,1, 100, HitReceiver.DamageType.Simple, Vector3.zero, Vector3.zero);
            // With 100 armor, a 100-damage hit is expected to leave 30 HP and 90 armor.
            Assert.That(PM.GetPlayerHP(), Is.EqualTo(30));
            Assert.That(PM.GetPlayerArmor(), Is.EqualTo(90));
            
            //heal
            PM.HealPlayer(70);
            //Remove Armor
            PM.AddArmor(-85);
            // Healing 70 brings HP from 30 to 100, and removing 85 of the 90 armor leaves 5.
            Assert.That(PM.GetPlayerHP(), Is.EqualTo(100));
            Assert.That(PM.GetPlayerArmor(), Is.EqualTo(5));

            PM.Hit(0,1, 100, HitReceiver.DamageType.Simple, Vector3.zero, Vector3.zero);
            // With only 5 armor left, the same hit is expected to leave 15 HP and use up all the
            // armor.
            Assert.That(PM.GetPlayerHP(), Is.EqualTo(15));
            Assert.That(PM.GetPlayerArmor(), Is.EqualTo(0));
        }

        /// <summary>
        /// Each test calls this before LoadScene.
        /// </summary>
        void Mocks()
        {
            var objectPoolManager = TestUtils.Mock<IPoolManager>();
            
            // Both pool overloads return a new instance of the requested object, placed at the
            // given position and rotation when those are passed.
            objectPoolManager.GetFromPool(Arg.Any<GameObject>(), Arg.Any<Vector3>(), Arg.Any<Quaternion>())
                .Returns(info => Object.Instantiate((Object)info[0], (Vector3)info[1], (Quaternion)info[2]));
            objectPoolManager.GetFromPool(Arg.Any<GameObject>()).Returns(info => Object.Instantiate((Object)info[0]));
            
            var inventoryManager = TestUtils.Mock<IInventoryManager>();
            // The scene's PlayerTestDataContainer is looked up each time the weapon is requested,
            // so it must exist by then.
            inventoryManager.GetCurrentWeapon().Returns(info => Object.FindObjectOfType<PlayerTestDataContainer>().WeaponInfo);
            
            var databaseManager = TestUtils.Mock<IDatabaseManager>();
            // Returns an empty list for the default clothes shop category.
            databaseManager.GetAllInfoByShopCategory<ClothesInfo>(ShopCategory.DefaultCloth).Returns(new List<ClothesInfo>());
        }
    }
}
