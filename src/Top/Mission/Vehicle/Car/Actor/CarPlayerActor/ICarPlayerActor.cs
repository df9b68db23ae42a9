/*
 * Player actor for driving a car: it receives hits and collisions itself, reacts through IK, and
 * starts from Play with the car's status and its complex presenter.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.Actor;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.RuntimeID;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using UnityEngine;
using Brarorix.Top.Mission.UniversalDialing;
using Brarorix.Top.Mission.UniversalDialing.CollisionEnter;

namespace Brarorix.Top.Mission.Vehicle.Car.Actor.CarPlayerActor
{
	public interface ICarPlayerActor : 
		IPlayerActor, 
		IBean,
		IPlayerHittable,
		IIKReactable,
		ICheckID,
		IHitReceiverManager,
		IPlayerActorWithVehicle,
		ICollisionEnterManager
	{
		void Play(CarStatus status, IComplexCarPresenter presenter);
    }
}
