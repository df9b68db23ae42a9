/*
 * Presenter contract for a helicopter: its Rigidbody, a single sit transform, a model helper,
 * arrays of machine gun and launcher fire points, and both blade transforms.
 */
using UnityEngine;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Mission.Vehicle;
using Brarorix.Top.Mission.RuntimeID;

namespace Brarorix.Top.Mission.Vehicle.Helicopter
{
	public interface IComplexHelicopterPresenter :
		IVehiclePresenter,
		IInitable,
		IWithID
	{
		Rigidbody GetRigidBody();
		Transform GetSitPosition();
		HelicopterModelHelper GetModelHelperHel();
		Transform[] GetMachineGunFirePoints();
		Transform[] GetLaunchGunFirePoints();
		Transform GetSmallBlade();
		Transform GetBigBlade();
	}
}
