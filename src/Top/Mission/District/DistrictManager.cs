/*
 * Holds the district spawn tables for the current location and picks pedestrians and cars per
 * sector from them. PostResolved subscribes to scene loads; each Location scene load replaces
 * currentDistricts. Until that first load, currentDistricts is null and both getters throw.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common;
using Brarorix.Top.Common.Database;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Global.LoadScene;
using Brarorix.Top.Mission.TrafficManager;
using UnityEngine;
using Random = System.Random;

namespace Brarorix.Top.Mission.District
{
	[Singleton]
	[PostResolveDependency(typeof(ILoadSceneManager))]
	public class DistrictManager : MonoBehaviour, IDistrictManager, IPostResolved
	{
		/// <summary>
		/// Fixed seed, so the sequence of picks repeats from run to run.
		/// </summary>
		private static readonly Random random = new Random(1002);
		
		[Inject] private IDatabaseManager databaseManager;
		[Inject] private ILoadSceneManager loadSceneManager;

		private LocationDistricts currentDistricts;

		public void PostResolved()
		{
			loadSceneManager.AddListener<LoadSceneEvent>(OnSceneLoad);
		}

		private void OnSceneLoad(SceneEventParametrs e)
		{
			if (e.SceneContainer.SceneType != SceneType.Location) return;

			currentDistricts = databaseManager.GetInfo<LocationDistricts>(DistrictDatabase.DistrictNamePrefix +  loadSceneManager.GetCurrentLocationName());
		}

		/// <summary>
		/// Passes a value from BrarorixUtils.Range over 0 to 1, matching tables normalized to sum
		/// 1; a sector index outside the array throws.
		/// </summary>
		public string GetPedestrianForSector(int sector)
		{
			return currentDistricts.SpawnDistributionBySector[sector].GetRandomNpc(BrarorixUtils.Range(random, 0, 1f));
		}

		public CarForSpawn GetCarForSector(int sector)
		{
			return currentDistricts.SpawnDistributionBySector[sector].GetRandomCar(BrarorixUtils.Range(random, 0, 1f));
		}
	}
}
