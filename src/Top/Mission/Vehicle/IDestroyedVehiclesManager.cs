/*
 * Turns a vehicle status into a destroyed vehicle and returns a Transform; the destroyed vehicles
 * can still receive hits through the hit receiver role.
 */
using UnityEngine;
using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.UniversalDialing;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using Brarorix.Top.Mission.RuntimeID;

namespace Brarorix.Top.Mission.Vehicle
{
	public interface IDestroyedVehiclesManager : 
		IBean,
		IHitReceiverManager,
		ICheckID
	{
		Transform DestroyVehicle(VehicleStatus vehicleStatus);
	}
}
