/*
 * Classifies a position against water, optionally returning the water height, and tests whether a
 * position is in water; it also accepts added bounds and reports the world ocean level.
 */
using Brarorix.Injectro.Core;
using UnityEngine;

namespace Brarorix.Top.Mission.WaterManager
{
	public interface IWaterManager : IBean
	{
		WaterInteractionType GetWaterInteractionType(Vector3 position);
		WaterInteractionType GetWaterInteractionType(Vector3 position, out float waterHeight);
		bool IsInWater(Vector3 position);
		void AddBounds(Bounds bounds);
		float GetWorldOceanLevel();
		void ToggleUnderwaterEffect(bool status);
	}
}
