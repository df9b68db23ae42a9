/*
 * Seat kinds: Driver is zero and FirstPassenger is one.
 */
namespace Brarorix.Top.Mission.Vehicle.Car.Helpers
{
	public enum SitPosition
	{
		Driver = 0,
		FirstPassenger = 1
	}
}
