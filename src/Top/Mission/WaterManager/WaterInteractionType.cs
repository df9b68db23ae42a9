/*
 * Kinds of contact with water, numbered zero to three.
 */
namespace Brarorix.Top.Mission.WaterManager
{
	public enum WaterInteractionType
	{
		None = 0,
		Walking = 1,
		Swiming = 2,
		Underwater = 3
	}
}
