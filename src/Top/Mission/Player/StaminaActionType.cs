/*
 * Names the player actions tied to stamina, numbered in steps of ten.
 */
namespace Brarorix.Top.Mission.Player
{
	public enum StaminaActionType
	{
		Sprint = 0,
		Jump = 10,
		Swimming = 20,
		FastSwimming = 30
	}
}
