/*
 * Player actor for flying a helicopter, started from Play with a vehicle id; like the car driving
 * actor, it also receives collisions.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.Actor;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.RuntimeID;
using Brarorix.Top.Mission.UniversalDialing.CollisionEnter;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using UnityEngine;

namespace Brarorix.Top.Mission.Vehicle.Helicopter
{
	public interface IHelicopterPlayerActor : 
		IPlayerActor, 
		IBean,
		IPlayerHittable,
		IIKReactable,
		IHitReceiverManager,
		ICheckID, 
		IPlayerActorWithVehicle,
		ICollisionEnterManager
	{
		void Play(int vehicleId);
    }
}
