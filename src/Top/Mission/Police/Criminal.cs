/*
 * Lists the offence kinds passed to PlayerCreateCriminal; values step by ten, except
 * RangeHitEmpty, which is 31.
 */
namespace Brarorix.Top.Mission.Police
{
	public enum Criminal
	{
		MeleeHitNPC = 0,
		MeleeHitCar = 10,
		RangeHitNPC = 20,
		RangeHitCar = 30,
		RangeHitEmpty = 31,
		KnockNPCOnCar = 40,
		KnockCarOnCar = 50,
		KillNPC = 60,
		KillCar = 70
	}
}
