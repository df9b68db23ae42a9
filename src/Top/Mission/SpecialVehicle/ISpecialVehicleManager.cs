/*
 * Declares the special vehicle manager. It is a vehicle manager that also handles ranged hits,
 * melee hits, explosions and collisions. It spawns named vehicles at a Transform, reports a
 * vehicle's status by id, and hands out the helicopter presenter as a GameObject.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.Explosion;
using Brarorix.Top.Mission.UniversalDialing;
using Brarorix.Top.Mission.UniversalDialing.CollisionEnter;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using Brarorix.Top.Mission.UniversalDialing.MeleeHitReceiver;
using Brarorix.Top.Mission.Vehicle;
using UnityEngine;

namespace Brarorix.Top.Mission.SpecialVehicle
{
    public interface ISpecialVehicleManager :
        IVehicleManager,
        IPostResolved,
        IHitReceiverManager,
        IExplodableManager,
        IMeleeHitReceiverManager,
        ICollisionEnterManager
    {
        void SpawnSpecialVehicle(string vehicleName, Transform spawnPoint);
        VehicleStatus GetSpecialVehicleStatus(int ID);
        GameObject GetComplexHelicopterPresenter();
    }
}
