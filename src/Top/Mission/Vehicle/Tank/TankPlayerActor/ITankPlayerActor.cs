/*
 * Player actor for driving a tank, started from Play with a vehicle id; it has the same hit, IK
 * and collision roles as the car and helicopter driving actors.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.Actor;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.RuntimeID;
using Brarorix.Top.Mission.UniversalDialing;
using Brarorix.Top.Mission.UniversalDialing.CollisionEnter;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using UnityEngine;

namespace Brarorix.Top.Mission.Vehicle.Tank.TankPlayerActor
{
    public interface ITankPlayerActor :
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
