/*
 * Presenter contract for a tank: its Rigidbody, open and sit transforms by index, the main gun
 * turret and the tracks visualiser.
 */
using UnityEngine;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Mission.Vehicle;
using Brarorix.Top.Mission.RuntimeID;

namespace Brarorix.Top.Mission.Vehicle.Tank
{
	public interface IComplexTankPresenter : 
		IVehiclePresenter, 
		IInitable,
		IWithID
	{
		Rigidbody GetRigidBody();
		Transform GetOpenPosition(int index);
		Transform GetSitPosition(int index);
		VehicleTurret GetMainGun();
		TracksVisualisator GetTracksVisualisator();
    }
}
