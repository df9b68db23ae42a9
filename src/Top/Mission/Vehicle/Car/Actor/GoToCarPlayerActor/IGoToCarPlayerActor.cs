/*
 * Player actor for approaching a car; Play takes only a vehicle id, and unlike the driving actor
 * it has no collision manager role.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.Actor;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.RuntimeID;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using UnityEngine;

namespace Brarorix.Top.Mission.Vehicle.Car.Actor.GoToCarPlayerActor
{
	public interface IGoToCarPlayerActor : 
		IPlayerActor, 
		IBean,
		IPlayerHittable,
		IIKReactable,
		IHitReceiverManager,
		ICheckID,
		IPlayerActorWithVehicle
	{
		void Play(int vehicleId);
	}
}
