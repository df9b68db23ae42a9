/*
 * Presenter contract for a destroyed vehicle, adding a call that sets up the destroy effect and
 * access to its Rigidbody.
 */
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Mission.RuntimeID;
using Brarorix.Top.Mission.Vehicle.Helicopter;
using UnityEngine;

namespace Brarorix.Top.Mission.Vehicle
{
	public interface IDestroyedVehiclePresenter : 
		IVehiclePresenter, 
		IInitable,
		IWithID
	{
		void InitDestroyEffect();
		Rigidbody GetRigidBody();
	}
}
