/*
 * Play-mode test that loads a scene, fires the captured scene-load handler by hand with a Location
 * scene and checks that each sector returns the expected pedestrian. The scene loader and database
 * are mocks, and the database answer comes from the DistrictTestStaff asset in the scene.
 */
using System;
using System.Collections;
using NSubstitute;
using NUnit.Framework;
using Brarorix.Top.Common.Database;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.TestHelpers;
using Brarorix.Top.Global.LoadScene;
using Brarorix.Injectro.Test.Integration;
using UnityEngine;
using UnityEngine.TestTools;
using Object = UnityEngine.Object;

namespace Brarorix.Top.Mission.District.Test
{
	public class DistrictManagerTest : BaseLoadSceneForTest
	{
		protected override string SceneName => "DistrictManagerTestScene";
		
		private DistrictTestStaff staff;
		private Action<SceneEventParametrs> sceneLoadAction;

		[UnityTest]
		public IEnumerator DistrictManager_works()
		{
			// Mocks must exist before LoadScene, because the manager subscribes during
			// post-resolve and the mock's Do callback has to capture that handler into
			// sceneLoadAction.
			DoMocks();

			yield return LoadScene();

			staff = Object.FindObjectOfType<DistrictTestStaff>();
			var districtManager = context.GetBean<IDistrictManager>();

			sceneLoadAction.Invoke(new SceneEventParametrs
				{SceneContainer = new SceneContainer {SceneName = "testLocation", SceneType = SceneType.Location}});

			Assert.AreEqual(districtManager.GetPedestrianForSector(0), "testNpc1");
			Assert.AreEqual(districtManager.GetPedestrianForSector(1), "testNpc2");
		}

		private void DoMocks()
		{
			var sceneManagerMock = TestUtils.Mock<ILoadSceneManager>();
			sceneManagerMock.WhenForAnyArgs(manager => manager.AddListener<LoadSceneEvent>(Arg.Any<Action<SceneEventParametrs>>(), Arg.Any<EventContextType>()))
				.Do(info => sceneLoadAction = (Action<SceneEventParametrs>) info[0]);
			sceneManagerMock.GetCurrentLocationName().Returns("testLocation");
			
			var databaseManager = TestUtils.Mock<IDatabaseManager>();
			// The Returns lambda runs only when GetInfo is called, after staff has been found in
			// the loaded scene, so staff can still be null at this point.
			databaseManager.GetInfo<LocationDistricts>("DistricttestLocation").Returns(info =>
					staff.testDatabase.GetInfo("DistricttestLocation"));
		}
	}
}
