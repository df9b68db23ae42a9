// Stand-in of the engine's player: the mission scenes' vehicles (see MissionScene.cs).
using Brarorix.Top.Mission.Aerostat;
using Brarorix.Top.Mission.Pathfinding;
using Brarorix.Top.Mission.SmartCars;
using Brarorix.Top.Mission.SpecialVehicle;
using Brarorix.Top.Mission.StreetSignals;
using Brarorix.Top.Mission.Vehicle.Car.Actor.CarPlayerActor;
using Brarorix.Top.Mission.Vehicle.Car.Actor.GoToCarPlayerActor;
using Brarorix.Top.Mission.Vehicle.Car.GetOutFromCarPlayerActor;
using Brarorix.Top.Mission.Vehicle.Helicopter;
using Brarorix.Top.Mission.Vehicle.Tank.TankPlayerActor;
using Brarorix.Top.Mission.Vehicle;
using Brarorix.Top.Mission;
using UnityEngine.AI;
using UnityEngine;
using TrafficManager = Brarorix.Top.Mission.TrafficManager.TrafficManager;
using static Player.SceneParts;

namespace Player
{
    public static partial class MissionScene
    {
        /// <summary>Cars with drivers, road traffic, tanks and helicopters, wrecks, balloons, traffic
        /// lights, car paths, and the player's vehicle actors.</summary>
        private static void BuildVehicles()
        {
            var smartCars = Manager<SmartCarManager>();
            Set(smartCars, "carPresenterPrefab", VehicleData.ComplexCarPresenter());
            Set(smartCars, "transportNPCPresenterPrefab", MissionData.TransportNPCPresenter());
            Set(smartCars, "behaviours", VehicleData.Behaviours(NestedType(typeof(SmartCarManager), "CarBehaviour")));

            var traffic = Manager<TrafficManager>();
            Set(traffic, "simpleCarPresenterPrefab", VehicleData.SimpleCarPresenter());
            Set(traffic, "physicsCarPresenterPrefab", VehicleData.PhysicsCarPresenter());
            Set(traffic, "transportNPCPresenterPrefab", MissionData.TransportNPCPresenter());
            Set(traffic, "spawnCarRange", new RangedFloat(50f, 150f));
            Set(traffic, "minDistanceBetweenCarSpawn", 20f);
            Set(traffic, "checkSpawnCollisionRadius", 3f);
            Set(traffic, "maxTrySpawnCount", 5);
            Set(traffic, "maxCarCount", 10);
            // A spawn's free-space check looks for vehicles: the ground under the road points is on Default.
            Set(traffic, "checkSpawnLayer", (LayerMask)(1 << VehicleData.VehicleLayer));
            Set(traffic, "sensorLayerMask", Solid);
            Set(traffic, "maxStopWaitingTime", new RangedFloat(40f, 60f));
            Set(traffic, "maxBumpWaitingTime", new RangedFloat(1f, 3f));

            var special = Manager<SpecialVehicleManager>();
            Set(special, "tankPresenterPrefab", VehicleData.ComplexTankPresenter());
            Set(special, "helicopterPresenterPrefab", VehicleData.ComplexHelicopterPresenter());
            Set(Manager<DestroyedVehiclesManager>(), "destroyedCarPresenter", VehicleData.DestroyedCarPresenter());

            var balloons = Manager<AerostatManager>();
            balloons.gameObject.AddComponent<LineRenderer>();
            Set(balloons, "ballonPrefab", MissionData.Ballon());
            Set(balloons, "bindDistance", 1f);
            Set(balloons, "bindBreakDistance", 10f);

            Set(Manager<StreetIntersectionManager>(), "changeLineInterval", 35f);
            var paths = Manager<PathfindManager>();
            Set(paths, "navMeshAgentsCars", new[] { Add<NavMeshAgent>("CarAgent", paths.transform) });
            Set(paths, "updateRequestAveryoneFrame", 3);
            Set(paths, "requestLifetime", 5f);

            var goToCar = Manager<GoToCarPlayerActor>();
            Set(goToCar, "carPresenterPrefab", VehicleData.ComplexCarPresenter());
            Set(goToCar, "walkSpeed", 2f);
            Set(goToCar, "reachDistance", 0.5f);
            Set(goToCar, "maxWalkTime", 5f);
            Set(goToCar, "maxDoorOpenTime", 1f);
            var car = Manager<CarPlayerActor>();
            Set(car, "dropToRagdollDelay", 0.5f);
            Set(car, "underWaterDPS", 10f);
            Set(Manager<GetOutFromCarPlayerActor>(), "maxDoorOpenTime", 1f);
            var tank = Manager<TankPlayerActor>();
            Set(tank, "tankPresenterPrefab", VehicleData.ComplexTankPresenter());
            Set(tank, "dropToRagdollDelay", 0.5f);
            Set(tank, "underWaterDPS", 10f);
            Set(tank, "accelerationRate", 2f);
            Set(tank, "decelerationRate", 4f);
            Set(tank, "rotationSpeed", 30f);
            Set(tank, "aimDistance", 100f);
            var helicopter = Manager<HelicopterPlayerActor>();
            Set(helicopter, "dropToRagdollDelay", 0.5f);
            Set(helicopter, "underWaterDPS", 10f);
        }
    }
}
