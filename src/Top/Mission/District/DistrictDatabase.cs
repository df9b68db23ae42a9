/*
 * Per-location spawn tables for pedestrians and cars, looked up through the shared Database base
 * by the name "District" + location. Each location holds one SectorSpawn per sector. A sector
 * turns a random value into an entry by walking its cumulative chances. Normalize rescales chances
 * so each table sums to 1.
 */
using System.Linq;
using Brarorix.Top.Common;
using Brarorix.Top.Common.Database;
using Brarorix.Top.Mission.TrafficManager;
using UnityEngine;

namespace Brarorix.Top.Mission.District
{
	[CreateAssetMenu(fileName = "DistrictDatabase", menuName = "Databases/DistrictDatabase")]
	public class DistrictDatabase : Database<LocationDistricts>
	{
		public const string DistrictNamePrefix = "District";
	}

	[System.Serializable]
	public class LocationDistricts : IInfo
	{
		[SelectiveString("LocationSceneNames")]
		public string LocationName;
		public SectorSpawn[] SpawnDistributionBySector;
		public string GetName()
		{
			// Builds the database lookup key, e.g. LocationName "testLocation" gives
			// "DistricttestLocation", the same key DistrictManager builds from the current
			// location name.
			return DistrictDatabase.DistrictNamePrefix + LocationName;
		}
		
	}

	[System.Serializable]
	public class SectorSpawn
	{
		public NPCWithChance[] NPCDistribution;
		public CarWithChance[] CarDistribution;
		/// <summary>
		/// Walks the cumulative chance; with chances 0.2, 0.5, 0.3 and randomValue 0.6, entry 0
		/// fails (0.2 &gt; 0.6 is false) and entry 1 wins (0.7 &gt; 0.6). If rounding leaves the
		/// sum below randomValue, the last entry is returned; an empty array throws on
		/// NPCDistribution[^1].
		/// </summary>
		public string GetRandomNpc(float randomValue)
		{
			var currentValue = 0f;
			for (var i = 0; i < NPCDistribution.Length; i++)
			{
				if (currentValue + NPCDistribution[i].Chance > randomValue)
				{
					return NPCDistribution[i].NpcId;
				}
				currentValue += NPCDistribution[i].Chance;
			}

			return NPCDistribution[^1].NpcId;
		}

		public CarForSpawn GetRandomCar(float randomValue)
		{
			var currentValue = 0f;
			for (var i = 0; i < CarDistribution.Length; i++)
			{
				if (currentValue + CarDistribution[i].Chance > randomValue)
				{
					return CarDistribution[i].CarForSpawn;
				}
				currentValue += CarDistribution[i].Chance;
			}
			return CarDistribution[^1].CarForSpawn;
		}

		/// <summary>
		/// Divides each chance by its table's sum, e.g. car chances 2 and 6 become 0.25 and 0.75;
		/// if every chance is zero, the division yields NaN.
		/// </summary>
		public void Normalize()
		{
			var sum = CarDistribution.Sum(chance => chance.Chance);
			for (int i = 0; i < CarDistribution.Length; i++)
			{
				CarDistribution[i].Chance /= sum;
			}

			sum = NPCDistribution.Sum(chance => chance.Chance);
			for (int i = 0; i < NPCDistribution.Length; i++)
			{
				NPCDistribution[i].Chance /= sum;
			}
		}
	}

	[System.Serializable]
	public class NPCWithChance
	{
		[SelectiveString(nameof(NPC))] 
		public string NpcId;
		[Header("Должно быть нормализованно. Не менять руками")] 
		public float Chance;
	}

	[System.Serializable]
	public class CarWithChance
	{
		public CarForSpawn CarForSpawn;
		[Header("Должно быть нормализованно. Не менять руками")] 
		public float Chance;
	}
}
