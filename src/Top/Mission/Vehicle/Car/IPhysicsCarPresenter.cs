/*
 * Simple car presenter extended with access to its Rigidbody; its other base interfaces are
 * already inherited through ISimpleCarPresenter.
 */
using UnityEngine;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Mission.Vehicle;
using Brarorix.Top.Mission.RuntimeID;

namespace Brarorix.Top.Mission.Vehicle.Car
{
    public interface IPhysicsCarPresenter : 
		ISimpleCarPresenter, 
		IVehiclePresenter,
		IInitable,
		IWithID
	{
		Rigidbody GetRigidBody();
	}
}
