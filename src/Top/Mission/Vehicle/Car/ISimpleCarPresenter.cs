/*
 * Presenter contract for a car with back lights, doors by index and four sensor transforms: three
 * full-stop sensors named forward, left and right, plus one forward deceleration sensor. Unlike
 * the complex car it exposes no Rigidbody.
 */
using UnityEngine;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Mission.Vehicle;
using Brarorix.Top.Mission.RuntimeID;

namespace Brarorix.Top.Mission.Vehicle.Car
{
    public interface ISimpleCarPresenter :
        IVehiclePresenter,
        IInitable,
        IWithID
    {
        bool IsBackLightActive();
        void SetActiveBackLights(bool value);
        bool IsDoorOpen(int index);
        void OpenDoor(int index);
        void CloseDoor(int index);
        Transform GetFullStopForwardSensor();
        Transform GetFullStopLeftSensor();
        Transform GetFullStopRightSensor();
        Transform GetDecelerationForwardSensor();

    }
}
