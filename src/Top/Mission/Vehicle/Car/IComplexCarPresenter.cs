/*
 * Presenter contract for a car with a Rigidbody. It exposes back lights, doors opened and closed
 * by index, per-index open and sit transforms, a sensor transform, and five named sensors that can
 * be switched on or off together.
 */
using UnityEngine;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Mission.Vehicle;
using Brarorix.Top.Mission.RuntimeID;

namespace Brarorix.Top.Mission.Vehicle.Car
{
	public interface IComplexCarPresenter :
		IVehiclePresenter,
		IInitable,
		IWithID
	{
		bool IsBackLightActive();
		void SetActiveBackLights(bool value);
		bool IsDoorOpen(int index);
		void OpenDoor(int index);
		void CloseDoor(int index);
		Rigidbody GetRigidBody();
		Transform GetOpenPosition(int index);
		Transform GetSitPosition(int index);
		Transform GetSensorTranform();
		CarSensor GetFrontSensor();
		CarSensor GetLeftSensor();
		CarSensor GetLeftSideSensor();
		CarSensor GetRightSensor();
		CarSensor GetRightSideSensor();
		void SetActiveAllSensors(bool v);
    }
}
