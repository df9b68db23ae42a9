/*
 * Damage kinds passed with hits; Simple is zero and the rest step by hundreds.
 */
namespace Brarorix.Top.Mission.UniversalDialing.HitReceiver
{
	public enum DamageType
	{
		Simple = 0,
		Blunt = 100,
		Slice = 200,
		Fire = 300,
		Water = 400,
		Collision = 500,
		Energy = 600,
		Bullet = 700,
		Fall = 800
	}
}
