/*
 * Integration tests that stub the preference manager with saved item counts, load a test scene,
 * and then check the storage manager's reads, writes, change events and saves. Each test installs
 * the stub before loading the scene, because the storage manager reads "BoughtItems" while the
 * scene loads. A non-null saved dictionary skips the default equips, so every count below starts
 * from these values.
 */
using System.Collections;
using System.Collections.Generic;
using Brarorix.Injectro.Test.Integration;
using Brarorix.Top.Common.Database;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.TestHelpers;
using Brarorix.Top.Global.Preference;
using NSubstitute;
using NUnit.Framework;
using UnityEngine.TestTools;

namespace Brarorix.Top.Global.Storage.Test
{
	public class StorageManagerTest : BaseLoadSceneForTest
	{
		protected override string SceneName => "StorageManagerTest";

		/// <summary>
		/// Must run before LoadScene; if it runs later, the storage manager reads preferences
		/// before the stub exists.
		/// </summary>
		private void MockPreferenceManager()
		{
			var preferenceMock = TestUtils.Mock<IPreferenceManager>();
			// The saved counts the assertions depend on, for example 50 for "Ammo/9mm" and 5000
			// for "Currency/Money".
			IDictionary<string, int> boughtItemsPref = new Dictionary<string, int>
			{
				{
					"Ammo/9mm", 50
				},
				{
					"Currency/Money", 5000
				},
				{
					"Currency/Gems", 50
				},
				{
					"Currency/Level", 5
				},
				{
					"Currency/SkillPoints", 50000
				}
			};

			// Returned for the "EquippedItems" key; this ammo is not among the bought counts
			// above.
			HashSet<string> equippedItemsPef = new HashSet<string>
			{
				"Ammo/5.56mm"
			};

			// Arg.Any matches any default argument, null included, so LoadValue("BoughtItems",
			// null) during load returns this dictionary.
			preferenceMock.LoadValue("BoughtItems", Arg.Any<Dictionary<string, int>>()).Returns(boughtItemsPref);
			preferenceMock.LoadValue("EquippedItems", Arg.Any<HashSet<string>>()).Returns(equippedItemsPef);
		}
			
		[UnityTest]
		public IEnumerator IsItemBought_Test()
		{
			MockPreferenceManager();
			yield return LoadScene();
			IStorageManager storageManager = context.GetBean<IStorageManager>();

			// The stored count is 50, which is above 0, so the item counts as bought.
			Assert.That(storageManager.IsItemBought("Ammo/9mm"), Is.True);
		}
		
		[UnityTest]
		public IEnumerator GetItemCount_Test()
		{
			MockPreferenceManager();
			yield return LoadScene();
			IStorageManager storageManager = context.GetBean<IStorageManager>();

			Assert.That(storageManager.GetItemCount("Ammo/9mm"), Is.EqualTo(50));
		}
		
		[UnityTest]
		public IEnumerator SetItemCount_Test()
		{
			MockPreferenceManager();
			yield return LoadScene();
			IStorageManager storageManager = context.GetBean<IStorageManager>();
			IPreferenceManager preferenceMock = context.GetBean<IPreferenceManager>();

			// The new count differs from the old one, so SetItemCount raises the event with 50 as
			// the old value and 100 as the new one.
			storageManager.AddListener<StorageChangeCountEvent>(e =>
			{
				Assert.That(e.ItemId, Is.EqualTo("Ammo/9mm"));
				Assert.That(e.OldValue, Is.EqualTo(50));
				Assert.That(e.NewValue, Is.EqualTo(100));
			}, EventContextType.Scene);
			storageManager.SetItemCount("Ammo/9mm", 100);
			
			// Loading the scene saves nothing when saved data exists, so this set must produce
			// exactly one SaveValue call.
			preferenceMock.Received(1).SaveValue("BoughtItems", Arg.Any<Dictionary<string, int>>());
		}
		
		[UnityTest]
		public IEnumerator ChangeItemCount_Test()
		{
			MockPreferenceManager();
			yield return LoadScene();
			IStorageManager storageManager = context.GetBean<IStorageManager>();
			IPreferenceManager preferenceMock = context.GetBean<IPreferenceManager>();

			storageManager.AddListener<StorageChangeCountEvent>(e =>
			{
				Assert.That(e.ItemId, Is.EqualTo("Ammo/9mm"));
				Assert.That(e.OldValue, Is.EqualTo(50));
				Assert.That(e.NewValue, Is.EqualTo(0));
			}, EventContextType.Scene);
			// 50 + (-200) = -150, which Mathf.Max clamps to 0, so the event reports 50 to 0.
			storageManager.ChangeItemCount("Ammo/9mm", -200);
			
			preferenceMock.Received(1).SaveValue("BoughtItems", Arg.Any<Dictionary<string, int>>());
		}
		
		[UnityTest]
		public IEnumerator GetAllItems_Test()
		{
			MockPreferenceManager();
			yield return LoadScene();
			IStorageManager storageManager = context.GetBean<IStorageManager>();

			List<IInfo> allItems = new List<IInfo>();
			storageManager.GetAllItems(ref allItems);

			// Only database entries whose name has a positive count are added, so the 4 depends on
			// which of the five stubbed names the scene's database holds.
			Assert.That(allItems.Count, Is.EqualTo(4));
		}
		
		[UnityTest]
		public IEnumerator Money_Test()
		{
			MockPreferenceManager();
			yield return LoadScene();
			IStorageManager storageManager = context.GetBean<IStorageManager>();

			storageManager.AddListener<StorageChangeCountEvent>(e =>
			{
				Assert.That(e.ItemId, Is.EqualTo("Currency/Money"));
				Assert.That(e.OldValue, Is.EqualTo(5000));
				Assert.That(e.NewValue, Is.EqualTo(0));
			}, EventContextType.Scene);

			// The getter reads the stored count for "Currency/Money".
			Assert.That(storageManager.Money, Is.EqualTo(5000));
			// The setter goes through SetItemCount, so the count changes from 5000 to 0 and the
			// event fires.
			storageManager.Money = 0;
		}
		
		[UnityTest]
		public IEnumerator Gems_Test()
		{
			MockPreferenceManager();
			yield return LoadScene();
			IStorageManager storageManager = context.GetBean<IStorageManager>();

			storageManager.AddListener<StorageChangeCountEvent>(e =>
			{
				Assert.That(e.ItemId, Is.EqualTo("Currency/Gems"));
				Assert.That(e.OldValue, Is.EqualTo(50));
				Assert.That(e.NewValue, Is.EqualTo(0));
			}, EventContextType.Scene);

			Assert.That(storageManager.Gems, Is.EqualTo(50));
			// Goes from 50 to 0, so the event fires.
			storageManager.Gems = 0;
		}
		
		[UnityTest]
		public IEnumerator Lvl_Test()
		{
			MockPreferenceManager();
			yield return LoadScene();
			IStorageManager storageManager = context.GetBean<IStorageManager>();

			storageManager.AddListener<StorageChangeCountEvent>(e =>
			{
				Assert.That(e.ItemId, Is.EqualTo("Currency/Level"));
				Assert.That(e.OldValue, Is.EqualTo(5));
				Assert.That(e.NewValue, Is.EqualTo(0));
			}, EventContextType.Scene);

			Assert.That(storageManager.Lvl, Is.EqualTo(5));
			// Goes from 5 to 0 under "Currency/Level", so the event fires.
			storageManager.Lvl = 0;
		}
		
		[UnityTest]
		public IEnumerator SkillPoints_Test()
		{
			MockPreferenceManager();
			yield return LoadScene();
			IStorageManager storageManager = context.GetBean<IStorageManager>();

			storageManager.AddListener<StorageChangeCountEvent>(e =>
			{
				Assert.That(e.ItemId, Is.EqualTo("Currency/SkillPoints"));
				Assert.That(e.OldValue, Is.EqualTo(50000));
				Assert.That(e.NewValue, Is.EqualTo(0));
			}, EventContextType.Scene);

			Assert.That(storageManager.SkillPoints, Is.EqualTo(50000));
			// Goes from 50000 to 0, so the event fires.
			storageManager.SkillPoints = 0;
		}
	}
}
