/*
 * Declares the traffic manager: a vehicle manager that also handles ranged hits, melee hits,
 * explosions and collisions and holds policemen. Unlike the smart car manager it has no
 * post-resolve step, and its only addition is a query for a random road point in an inactive
 * sector.
 */
using UnityEngine;
using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.Explosion;
using Brarorix.Top.Mission.Police;
using Brarorix.Top.Mission.RoadSystem;
using Brarorix.Top.Mission.UniversalDialing;
using Brarorix.Top.Mission.UniversalDialing.CollisionEnter;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using Brarorix.Top.Mission.UniversalDialing.MeleeHitReceiver;
using Brarorix.Top.Mission.Vehicle;

namespace Brarorix.Top.Mission.TrafficManager
{
    public interface ITrafficManager: 
        IVehicleManager,
        IHitReceiverManager,
        IExplodableManager,
        IPolicemanHolder,
        IMeleeHitReceiverManager,
        ICollisionEnterManager
    {
        RoadPoint GetRandomRoadPointInactiveSector();
    }
}
