/*
 * Player actor for getting out of a car; Play needs the car status, the car's complex presenter
 * and the IK controller of the humanoid in the vehicle.
 */
using UnityEngine;
using Brarorix.Top.Mission.Actor;
using Brarorix.Top.Mission.Vehicle.Car.Actor.CarPlayerActor;
using Brarorix.Top.Mission.Player;
using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using Brarorix.Top.Mission.RuntimeID;

namespace Brarorix.Top.Mission.Vehicle.Car.GetOutFromCarPlayerActor
{
	public interface IGetOutFromCarPlayerActor : 
		IPlayerActor, 
		IBean,
		IPlayerHittable,
		IIKReactable,
		IHitReceiverManager,
		ICheckID,
		IPlayerActorWithVehicle
	{
		void Play(CarStatus status, IComplexCarPresenter carPresenterInstance, HumanoidInVehicleIKController controller);
    }
}
