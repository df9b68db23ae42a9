/*
 * Marks a water object as top water (zero) or underwater (one).
 */
namespace Brarorix.Top.Mission.WaterManager
{
	public enum WaterObjectType
	{
		TopWater = 0,
		UnderWater = 1
	}
}
