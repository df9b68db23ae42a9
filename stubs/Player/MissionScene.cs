// Stand-in of the engine's player: the mission scenes (Mission0 and TutorialMission, one builder),
// built in code. The SceneContext comes first; each [Singleton] manager sits on its own root, the
// player's presenters under the PlayerManager, the camera's behaviours under the CameraManager; the
// SceneCanvas root holds the HUD views, built active (each view hides itself until opened).
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Reflection;
using System;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.FPSTest;
using Brarorix.Top.Common.Map;
using Brarorix.Top.Common.SectorManager;
using Brarorix.Top.Common.Stats;
using Brarorix.Top.Global.CanvasManager;
using Brarorix.Top.Global.MenuUI.Options.Common;
using Brarorix.Top.Mission.Actor.DefaultActor;
using Brarorix.Top.Mission.Actor.FreeFallActor;
using Brarorix.Top.Mission.Actor.RagdollActor;
using Brarorix.Top.Mission.Actor.SwimmingActor;
using Brarorix.Top.Mission.Actor;
using Brarorix.Top.Mission.Aerostat;
using Brarorix.Top.Mission.AirUI;
using Brarorix.Top.Mission.Battlefield;
using Brarorix.Top.Mission.Camera.Behaviour;
using Brarorix.Top.Mission.Camera;
using Brarorix.Top.Mission.CarUI;
using Brarorix.Top.Mission.CommonGameUI.GameMessage;
using Brarorix.Top.Mission.CommonGameUI.UIBlood;
using Brarorix.Top.Mission.CommonGameUI.UIYouDied;
using Brarorix.Top.Mission.CommonGameUI;
using Brarorix.Top.Mission.DangerArea;
using Brarorix.Top.Mission.DefaultUI;
using Brarorix.Top.Mission.Dialog;
using Brarorix.Top.Mission.District;
using Brarorix.Top.Mission.Explosion;
using Brarorix.Top.Mission.FPSMetric;
using Brarorix.Top.Mission.Fraction;
using Brarorix.Top.Mission.Inventory;
using Brarorix.Top.Mission.MeshCombiner;
using Brarorix.Top.Mission.NPC.NPCShoot;
using Brarorix.Top.Mission.NPC;
using Brarorix.Top.Mission.Pathfinding;
using Brarorix.Top.Mission.Pedestrian;
using Brarorix.Top.Mission.Pickups;
using Brarorix.Top.Mission.Player.ExpManager;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.PlayerShoot;
using Brarorix.Top.Mission.Police;
using Brarorix.Top.Mission.RewardUI;
using Brarorix.Top.Mission.RoadSystem;
using Brarorix.Top.Mission.RuntimeID;
using Brarorix.Top.Mission.SemiStaticBatching;
using Brarorix.Top.Mission.SmartCars;
using Brarorix.Top.Mission.SpecialVehicle;
using Brarorix.Top.Mission.StreetSignals;
using Brarorix.Top.Mission.TankUI;
using Brarorix.Top.Mission.TargetMark;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using Brarorix.Top.Mission.UniversalDialing;
using Brarorix.Top.Mission.Vehicle.Car.Actor.CarPlayerActor;
using Brarorix.Top.Mission.Vehicle.Car.Actor.GoToCarPlayerActor;
using Brarorix.Top.Mission.Vehicle.Car.GetOutFromCarPlayerActor;
using Brarorix.Top.Mission.Vehicle.Helicopter;
using Brarorix.Top.Mission.Vehicle.Tank.TankPlayerActor;
using Brarorix.Top.Mission.Vehicle;
using Brarorix.Top.Mission.WaterManager;
using Brarorix.Top.Mission.WeaponSelector;
using Brarorix.Top.Mission;
using UnityEngine.AI;
using UnityEngine.UI;
using UnityEngine;
using AmbientManager = Brarorix.Top.Mission.Ambient.AmbientManager;
using PDOManager = Brarorix.Top.Mission.PDOManager.PDOManager;
using QuestActorSpawn = Brarorix.Top.Mission.QuestManager.QuestSupportElements.QuestActorSpawn;
using QuestManager = Brarorix.Top.Mission.QuestManager.QuestManager;
using TrafficManager = Brarorix.Top.Mission.TrafficManager.TrafficManager;
using static Player.SceneParts;

namespace Player
{
    public static class MissionScene
    {
        /// <summary>Where the player starts, on the location's ground inside its sector grid.</summary>
        public static readonly Vector3 PlayerStart = new Vector3(0f, 0f, 0f);

        /// <summary>The sector grid both the mission and its location lie in.</summary>
        public static readonly Bounds SectorNet = new Bounds(Vector3.zero, new Vector3(500f, 100f, 500f));

        /// <summary>Builds a mission scene; Mission0 and TutorialMission share it.</summary>
        public static void Build()
        {
            var context = Add<SceneContext>("SceneContext");
            context.GlobalContextSceneName = Scenes.GlobalScene;

            BuildPlayer();
            BuildCamera();
            BuildServices();
            BuildPeople();
            BuildVehicles();
            BuildWorld();
            MissionHud.Build();
        }

        /// <summary>The PlayerManager over its presenters (the complex one first), the current-actor
        /// processor and the player's actors, each a root.</summary>
        private static void BuildPlayer()
        {
            var start = new GameObject("PlayerStart").transform;
            start.position = PlayerStart;

            var player = Manager<PlayerManager>();
            Set(player, "testStartedTransform", start);
            Set(player, "resurrectTime", 5f);
            Set(player, "maxArmor", 100f);
            Set(player, "models", new[] { PlayerModelType.Simple, PlayerModelType.Ragdoll }
                .Select(type => Nested<PlayerManager>("PlayerModel", ("Type", type), ("Prefab", MissionData.PlayerModel(type)))).ToArray());
            Set(player, "staminaConfigs", new[]
            {
                Stamina(StaminaActionType.Sprint, 0.2f), Stamina(StaminaActionType.Jump, 10f),
                Stamina(StaminaActionType.Swimming, 0.1f), Stamina(StaminaActionType.FastSwimming, 0.3f)
            });
            Set(player, "animatorAvatar", MissionData.Blank<Avatar>("PlayerAvatar"));
            Set(player, "damageReducers", new[]
            {
                Reducer(StatTypes.BulletsDefence, DamageType.Bullet), Reducer(StatTypes.MeleeDefence, DamageType.Blunt, DamageType.Slice),
                Reducer(StatTypes.ExplosionDefence)
            });
            Set(player, "groundedLayerMask", (LayerMask)LayerMask.GetMask("Default"));

            var complex = Own<ComplexPlayerPresenter>(Object("ComplexPlayerPresenter", player.transform, typeof(Rigidbody), typeof(NavMeshAgent), typeof(Animator), typeof(IKReceiver)));
            var sensors = new List<PlayerCollisionSensor>();
            foreach (var (type, offset) in new[] { (CollisionSensorType.Front, Vector3.forward), (CollisionSensorType.Right, Vector3.right), (CollisionSensorType.Left, Vector3.left) })
            {
                var sensor = Own<PlayerCollisionSensor>(Object(type + "Sensor", complex.transform, typeof(BoxCollider)));
                sensor.GetComponent<BoxCollider>().isTrigger = true;
                sensor.transform.localPosition = offset * 0.5f + Vector3.up;
                Set(sensor, "playerPresenter", complex);
                Set(sensor, "sensorType", type);
                sensors.Add(sensor);
            }
            Set(complex, "collisionSensors", sensors.ToArray());
            Own<SimplePlayerPresenter>(Object("SimplePlayerPresenter", player.transform, typeof(Animator), typeof(IKReceiver)));
            var ragdoll = Own<RagdollPlayerPresenter>(Object("RagdollPlayerPresenter", player.transform, typeof(Animator), typeof(IKReceiver)));
            Set(ragdoll, "cameraTarget", Object("CameraTarget", ragdoll.transform).transform);

            Manager<CurrentActorProcessor>();
            var walker = Manager<DefaultPlayerActor>();
            Set(walker, "animatorController", MissionData.AnimatorController("DefaultActor"));
            Set(walker, "highFrictionMaterial", MissionData.Friction("HighFriction"));
            Set(walker, "zeroFrictionMaterial", MissionData.Friction("ZeroFriction"));
            Set(Manager<FreeFallPlayerActor>(), "animatorController", MissionData.AnimatorController("FreeFallActor"));
            var swimmer = Manager<SwimmingPlayerActor>();
            Set(swimmer, "animatorController", MissionData.AnimatorController("SwimmingActor"));
            Set(swimmer, "highFrictionMaterial", MissionData.Friction("HighFriction"));
            Set(swimmer, "zeroFrictionMaterial", MissionData.Friction("ZeroFriction"));
            Set(swimmer, "zeroStaminaDamage", 5f);
            Manager<RagdollPlayerActor>();
        }

        private static object Stamina(StaminaActionType type, float cost)
        {
            return Nested<PlayerManager>("StaminaCost", ("ActionType", type), ("Cost", cost), ("Stat", ""));
        }

        private static object Reducer(string stat, params DamageType[] types)
        {
            return Nested<PlayerManager>("DamageReducer", ("Stat", stat), ("DamageTypes", types));
        }

        /// <summary>An entry of a class or struct nested in TOwner (often private), fields by name.</summary>
        public static object Nested<TOwner>(string nested, params (string Field, object Value)[] fields)
        {
            return Entry(typeof(TOwner).GetNestedType(nested, BindingFlags.Public | BindingFlags.NonPublic), fields);
        }

        /// <summary>The CameraManager with the main camera, the low-city camera and its behaviours
        /// (third person first: the default mode), and the camera's dummy.</summary>
        private static void BuildCamera()
        {
            var manager = Manager<CameraManager>();
            var camera = Add<Camera>("MainCamera", manager.transform);
            camera.gameObject.tag = "MainCamera";
            camera.transform.position = PlayerStart + new Vector3(0f, 2f, -4f);
            var overlay = Add<Camera>("LowCityCamera", camera.transform);
            manager.UnityCamera = camera;
            manager.UnityLowCityCamera = overlay;
            Set(manager, "focusLayerMask", (LayerMask)LayerMask.GetMask("Default"));
            Set(manager, "transparancyProcessInfo", new TransparencyProcessInfo { OpaqueDistance = 2f, FadedDistance = 0.5f, MinAlpha = 0.2f });

            var curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            var fov = new CameraFovControllerSettings { MinSpeed = 0.1f, MaxSpeed = 0.5f, MaxFovMultiplier = 1.2f, SmoothTime = 0.5f };
            var third = Add<ThirdPersonCameraBehaviour>("ThirdPersonCameraBehaviour", manager.transform);
            Behaviour(third, curve, fov, ("headOffset", new Vector3(0f, 1.6f, 0f)), ("rotationSpeed", 5f), ("rotateToTargetTimeOut", 2f),
                ("rightOffset", 0.5f), ("distance", 4f), ("speedMultiplier", 1f),
                ("configs", Configs(typeof(ThirdPersonCameraBehaviour), ("Default", 0f), ("Aim", -2f), ("Ragdoll", 1f))));
            var fall = Add<FreeFallCameraBehaviour>("FreeFallCameraBehaviour", manager.transform);
            Behaviour(fall, curve, fov, ("rotationSpeed", 5f), ("rotateToTargetTimeOut", 2f), ("distance", 5f), ("speedMultiplier", 1f),
                ("configs", Configs(typeof(FreeFallCameraBehaviour), ("Default", 0f))));
            Set(fall, "defaultConfig", ((Array)Configs(typeof(FreeFallCameraBehaviour), ("Default", 0f))).GetValue(0));
            var swim = Add<SwimmingCameraBehaviour>("SwimmingCameraBehaviour", manager.transform);
            Behaviour(swim, curve, fov, ("headOffset", new Vector3(0f, 0.5f, 0f)), ("rotationSpeed", 5f), ("rotateToTargetTimeOut", 2f),
                ("rightOffset", 0f), ("distance", 4f), ("speedMultiplier", 1f), ("configs", Configs(typeof(SwimmingCameraBehaviour))));
            var dialog = Add<DialogCameraBehaviour>("DialogCameraBehaviour", manager.transform);
            dialog.Offset = new Vector3(0f, 1.6f, 0f);
            dialog.Distance = 2f;
            foreach (var type in new[] { typeof(ThirdPersonCarCameraBehaviour), typeof(ThirdPersonTankCameraBehaviour), typeof(CarInWaterCameraBehaviour) })
            {
                var vehicle = (Component)Object(type.Name, manager.transform, type).GetComponent(type);
                Behaviour(vehicle, curve, fov, ("cameraTargetOffset", new Vector3(0f, 2f, 0f)), ("maxSpeedForElongation", 30f), ("speedMult", 1f));
            }

            Set(Manager<CameraDummy>(), "obstacleLayerMask", (LayerMask)LayerMask.GetMask("Default"));
        }

        private static void Behaviour(Component behaviour, AnimationCurve curve, CameraFovControllerSettings fov, params (string Field, object Value)[] fields)
        {
            Set(behaviour, "xSpeed", curve);
            Set(behaviour, "ySpeed", curve);
            Set(behaviour, "yLimitMax", 60f);
            Set(behaviour, "yLimitMin", -30f);
            Set(behaviour, "cameraFovControllerSettings", fov);
            foreach (var (field, value) in fields)
            {
                Set(behaviour, field, value);
            }
        }

        /// <summary>A behaviour's named configs: extra distance each.</summary>
        private static Array Configs(Type behaviour, params (string Name, float Distance)[] configs)
        {
            var type = behaviour.GetNestedType("Config", BindingFlags.Public | BindingFlags.NonPublic)
                ?? behaviour.BaseType.GetNestedType("Config", BindingFlags.Public | BindingFlags.NonPublic);
            var array = Array.CreateInstance(type, configs.Length);
            for (int i = 0; i < configs.Length; i++)
            {
                array.SetValue(Entry(type, ("ConfigType", configs[i].Name), ("EnableAutoRotation", true), ("AdditionalDistance", configs[i].Distance)), i);
            }
            return array;
        }

        /// <summary>The player's services: inventory, shooting, experience, melee targets, pickups,
        /// explosions, water, the target mark, sectors, the dialer and the id generator.</summary>
        private static void BuildServices()
        {
            var inventory = Manager<InventoryManager>();
            Set(inventory, "defaultWeapons", new Brarorix.Top.Common.Weapon.WeaponInfo[0]);
            Usable(Get(inventory, "usableRepairKit"), "repairProcent", "Item/RepairKit");
            Usable(Get(inventory, "usableArmor"), "addArmorProcent", "Item/Armor");
            Usable(Get(inventory, "usableMedKit"), "restoreHPProcent", "Item/SmallMedkit");
            Set(Manager<PlayerShootManager>(), "shootLayerMask", (LayerMask)LayerMask.GetMask("Default"));
            var exp = Manager<ExpManager>();
            Set(exp, "skillPointsPerLevel", 5);
            Set(exp, "expToLevelCurve", AnimationCurve.Linear(0f, 1f, 1000f, 11f));
            Set(exp, "expGainInfos", new List<ExperienceGainEventInfo>
            {
                Entry<ExperienceGainEventInfo>(("eventType", ExperienceGainEventType.KillNpc), ("BaseExperience", 10f), ("AdditionalExperiencePercent", 0.1f)),
                Entry<ExperienceGainEventInfo>(("eventType", ExperienceGainEventType.DestroyVehicle), ("BaseExperience", 20f), ("AdditionalExperiencePercent", 0.1f))
            });
            Manager<MeleeTargetManager>();
            var pickups = Manager<PickupManager>();
            Set(pickups, "pickThreshold", 1f);
            Set(pickups, "pickupVisibleRange", 100f);
            var explosions = Manager<ExplosionManager>();
            Set(explosions, "explosionLayerMask", (LayerMask)LayerMask.GetMask("Default"));
            Set(explosions, "checkHidingLayerMask", (LayerMask)LayerMask.GetMask("Default"));
            Set(explosions, "explosionParametrs", new[] { ExplosionType.Grenade, ExplosionType.Car, ExplosionType.Aerostat }
                .Select(type => Nested<ExplosionManager>("ExplosionParametrs", ("Type", type), ("Range", 8f), ("MaxDamage", 100f), ("MaxForce", 500f),
                    ("ApplyForceMode", ForceMode.Impulse), ("DmgType", DamageType.Fire), ("EffectType", ""), ("SoundType", ""))).ToArray());
            var water = Manager<WaterManager>();
            Set(water, "findWaterOnStart", true);
            Set(water, "walkOffset", 0.5f);
            Set(water, "swimOffset", 1.2f);
            Set(water, "underwaterOffset", 2f);
            Set(water, "underwaterCameraBackgroundColor", new Color(0f, 0.2f, 0.3f, 1f));
            Manager<UnderwaterVisualEffect>();
            Manager<TargetMarkManager>();
            Set(Manager<SectorManager>(), "sectorNetBounds", SectorNet);
            Manager<UniversalDialer>();
            Manager<RuntimeGeneratorID>();
        }

        /// <summary>Pedestrians, smart NPCs and their shots, police, fractions, battlefields, danger
        /// areas, districts and roads.</summary>
        private static void BuildPeople()
        {
            var mask = (LayerMask)LayerMask.GetMask("Default");
            var pedestrians = Manager<PedestrianManager>();
            Set(pedestrians, "spawnNPCRange", new RangedFloat(30f, 150f));
            Set(pedestrians, "minDistanceBetweenNPCSpawn", 15f);
            Set(pedestrians, "checkSpawnCollisionRadius", 0.5f);
            Set(pedestrians, "maxTrySpawnCount", 5);
            Set(pedestrians, "maxPedestrianCount", 25);
            Set(pedestrians, "maxGuardsCount", 10);
            Set(pedestrians, "groundLayerMask", mask);
            Set(pedestrians, "obstacleLayerMask", mask);
            Set(pedestrians, "checkSpawnLayer", mask);
            Set(pedestrians, "moveSpeed", 1.2f);
            Set(pedestrians, "dummyNPCPresenterPrefab", MissionData.DummyNPCPresenter().gameObject);
            Set(pedestrians, "pedestrianAnimator", MissionData.AnimatorController("Pedestrian"));

            var npcs = Manager<NPCManager>();
            Set(npcs, "dummyPresenterPrefab", MissionData.DummyNPCPresenter());
            Set(npcs, "smartPresenterPrefab", MissionData.SmartNPCPresenter());
            Set(npcs, "ragdollNPCPresenter", MissionData.RagdollNPCPresenter());
            Set(npcs, "defaultSmartAnimatorController", MissionData.AnimatorController("SmartNPC"));
            Set(npcs, "behaviours", Array.CreateInstance(typeof(NPCManager).GetNestedType("NPCBehaviour", BindingFlags.NonPublic), 0));
            Set(npcs, "waitingAnimators", new[] { NPCWaitingType.FightIdle, NPCWaitingType.LookAround }
                .Select(type => Nested<NPCManager>("NPCWaitingAnimators", ("Type", type), ("Animator", MissionData.AnimatorController("Waiting" + type)))).ToArray());
            Set(npcs, "highFrictionMaterial", MissionData.Friction("HighFriction"));
            Set(npcs, "zeroFrictionMaterial", MissionData.Friction("ZeroFriction"));
            Set(npcs, "groundLayerMask", mask);
            Set(npcs, "ragdollWakeUpGroundLayerMask", mask);
            Set(npcs, "navMeshAgents", Enumerable.Range(0, 3).Select(i => Add<NavMeshAgent>("NavMeshAgent" + i, npcs.transform)).ToArray());

            var shots = Manager<NPCShootManager>();
            Set(shots, "shootLayerMask", mask);
            Set(shots, "visionLayerMask", mask);

            var police = Manager<PoliceManager>();
            Set(police, "criminalPoints", ((Criminal[])Enum.GetValues(typeof(Criminal)))
                .Select(crime => new PoliceManager.CriminalPoints { Criminal = crime, Points = crime >= Criminal.KillNPC ? 50 : 10 }).ToArray());
            Set(police, "starThresholds", new[] { 10, 100, 250, 500, 1000 });
            Set(police, "searchRadius", 50f);
            Set(police, "searchCheckPeriod", 1f);

            var fractions = Manager<FractionManager>();
            Set(fractions, "startPlayerRelations", new[] { (FractionType.Civilian, 1f), (FractionType.Gangster, -1f), (FractionType.Police, 0f) }
                .Select(r => Nested<FractionManager>("PlayerRelation", ("FractionType", r.Item1), ("RelationValue", r.Item2))).ToArray());
            Set(fractions, "npcRelations", new[]
            {
                Nested<FractionManager>("NPCRelation", ("FirstFraction", FractionType.Police), ("SecondFraction", FractionType.Gangster), ("Relation", Relation.Hostile))
            });

            Set(Manager<BattlefieldManager>(), "overlapLayerMask", mask);
            Manager<DangerAreaManager>();
            Manager<DistrictManager>();
            Manager<RoadManager>();
        }

        /// <summary>Cars with drivers, road traffic, tanks and helicopters, wrecks, balloons, traffic
        /// lights, car paths, and the player's vehicle actors.</summary>
        private static void BuildVehicles()
        {
            var mask = (LayerMask)LayerMask.GetMask("Default");
            var smartCars = Manager<SmartCarManager>();
            Set(smartCars, "carPresenterPrefab", MissionData.ComplexCarPresenter());
            Set(smartCars, "transportNPCPresenterPrefab", MissionData.TransportNPCPresenter());
            Set(smartCars, "behaviours", Array.CreateInstance(typeof(SmartCarManager).GetNestedType("CarBehaviour", BindingFlags.Public | BindingFlags.NonPublic), 0));

            var traffic = Manager<TrafficManager>();
            Set(traffic, "simpleCarPresenterPrefab", MissionData.SimpleCarPresenter());
            Set(traffic, "physicsCarPresenterPrefab", MissionData.PhysicsCarPresenter());
            Set(traffic, "transportNPCPresenterPrefab", MissionData.TransportNPCPresenter());
            Set(traffic, "spawnCarRange", new RangedFloat(50f, 150f));
            Set(traffic, "minDistanceBetweenCarSpawn", 20f);
            Set(traffic, "checkSpawnCollisionRadius", 3f);
            Set(traffic, "maxTrySpawnCount", 5);
            Set(traffic, "maxCarCount", 10);
            Set(traffic, "checkSpawnLayer", mask);
            Set(traffic, "sensorLayerMask", mask);
            Set(traffic, "maxStopWaitingTime", new RangedFloat(3f, 6f));
            Set(traffic, "maxBumpWaitingTime", new RangedFloat(1f, 3f));

            var special = Manager<SpecialVehicleManager>();
            Set(special, "tankPresenterPrefab", MissionData.ComplexTankPresenter());
            Set(special, "helicopterPresenterPrefab", MissionData.ComplexHelicopterPresenter());
            Set(Manager<DestroyedVehiclesManager>(), "destroyedCarPresenter", MissionData.DestroyedCarPresenter());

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
            Set(goToCar, "carPresenterPrefab", MissionData.ComplexCarPresenter());
            Set(goToCar, "walkSpeed", 2f);
            Set(goToCar, "reachDistance", 0.5f);
            Set(goToCar, "maxWalkTime", 5f);
            Set(goToCar, "maxDoorOpenTime", 1f);
            var car = Manager<CarPlayerActor>();
            Set(car, "dropToRagdollDelay", 0.5f);
            Set(car, "underWaterDPS", 10f);
            Set(Manager<GetOutFromCarPlayerActor>(), "maxDoorOpenTime", 1f);
            var tank = Manager<TankPlayerActor>();
            Set(tank, "tankPresenterPrefab", MissionData.ComplexTankPresenter());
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

        /// <summary>Quests, ambient sound, pseudo-dynamic props, batching, mesh combining and the FPS metric.</summary>
        private static void BuildWorld()
        {
            var quests = Manager<QuestManager>();
            Set(quests, "activateQwestDistance", 50f);
            Set(quests, "questActorSpawns", new QuestActorSpawn[0]);
            Manager<AmbientManager>();
            Manager<PDOManager>();
            Manager<SemiStaticBatchingManager>();
            Manager<SkinnedMeshCombiner>();
            var fps = Object("FPSMetricManager", null, typeof(FPSCounter), typeof(FPSMetricManager)).GetComponent<FPSMetricManager>();
            Set(fps, "sendFPSAnalytics", true);
            Set(fps, "startTime", 10f);
            Set(fps, "testTimeInterval", 1);
            Set(fps, "changeQualityOnFinish", true);
            Set(fps, "stopAfterTutorialScenario", true);
        }

        private static void Usable(object usable, string percentField, string item)
        {
            Set(usable, percentField, 0.5f);
            Set(usable, "ValueProcentForAuto", 0.2f);
            Set(usable, "itemType", item);
            Set(usable, "useSound", "");
        }

        public static T Manager<T>() where T : Component
        {
            return Add<T>(typeof(T).Name);
        }

        /// <summary>Adds T to the object and points each of its still-null fields that names a
        /// component type at that component of the same object, as a scene asset would; then fills.</summary>
        public static T Own<T>(GameObject go) where T : Component
        {
            var component = go.AddComponent<T>();
            for (var t = typeof(T); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (typeof(Component).IsAssignableFrom(field.FieldType) && field.GetValue(component) == null)
                    {
                        var own = go.GetComponent(field.FieldType);
                        if (own != null && own != component)
                        {
                            field.SetValue(component, own);
                        }
                    }
                }
            }
            Fill(component);
            return component;
        }

        /// <summary>An entry of a serialized class or struct, fields by name.</summary>
        public static object Entry(Type type, params (string Field, object Value)[] fields)
        {
            object entry = Activator.CreateInstance(type, true);
            foreach (var (field, value) in fields)
            {
                entry = Set(entry, field, value);
            }
            return entry;
        }

        public static T Entry<T>(params (string Field, object Value)[] fields)
        {
            return (T)Entry(typeof(T), fields);
        }

        /// <summary>A list of the element type, as a List field of a scene asset holds it.</summary>
        public static IList TypedList(Type element, IEnumerable<object> items)
        {
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
            foreach (var item in items)
            {
                list.Add(item);
            }
            return list;
        }
    }
    /// <summary>The mission's HUD: the SceneCanvas root with its views, built active, and each view's
    /// controller on its own root.</summary>
    public static class MissionHud
    {
        public static void Build()
        {
            var canvas = Object("SceneCanvas", null, typeof(RectTransform), typeof(Canvas), typeof(SceneCanvas)).transform;
            BuildCommonGameView(canvas);
            BuildDefaultView(canvas);
            var car = Add<CarView>("CarView", canvas);
            Set(car, "controllPanels", Panels(typeof(CarView), "CarControllPanel", car.transform));
            var tank = Add<TankView>("TankView", canvas);
            Set(tank, "controllPanels", Panels(typeof(TankView), "TankControllPanel", tank.transform));
            Add<AirView>("AirView", canvas);
            var died = Add<YouDiedView>("YouDiedView", canvas);
            Set(died, "messageKey", "Mission/YouDied");
            Set(died, "youDiedTexts", new[] { Add<Text>("YouDiedText", died.transform) });
            Add<DialogView>("DialogView", canvas);
            Add<WeaponSelectorView>("WeaponSelectorView", canvas);
            var reward = Add<RewardView>("RewardView", canvas);
            ((Component)Get(reward, "itemViewPrefab")).gameObject.AddComponent<RectTransform>();

            MissionScene.Manager<CommonGameUIController>();
            var defaultUI = MissionScene.Manager<DefaultUIController>();
            Set(defaultUI, "interactButtonSprites", GlobalScene.Entries(typeof(DefaultUIController), "InteractSprite",
                ("InteractButtonType", InteractButtonType.Car), ("Sprite", MissionData.Blank<Sprite>("InteractCar"))));
            MissionScene.Manager<CarUIController>();
            MissionScene.Manager<TankUIController>();
            MissionScene.Manager<AirUIController>();
            var dialog = MissionScene.Manager<DialogUIController>();
            Set(dialog, "dummyCameraFollowTarget", new GameObject("DialogCameraTarget").transform);
            MissionScene.Manager<RewardUIController>();
        }

        private static IList Panels(Type view, string entry, Transform place)
        {
            var type = view.GetNestedType(entry, BindingFlags.Public | BindingFlags.NonPublic);
            return MissionScene.TypedList(type, new[] { UIVehicleControlType.Joystick, UIVehicleControlType.Buttons }
                .Select(control => MissionScene.Entry(type, ("controllType", control), ("panel", Object(control + "Panel", place)))));
        }

        /// <summary>The game view: a weapon selector of five 100-wide images spaced 20, the mark, blood,
        /// messages, quest timer, the player's widgets and the minimap.</summary>
        private static void BuildCommonGameView(Transform canvas)
        {
            var view = Add<CommonGameView>("CommonGameView", canvas);
            var place = view.transform;
            var selector = (RectTransform)Get(view, "scrollableSelector");
            ((HorizontalLayoutGroup)Get(view, "scrollableSelectorLayoutGroup")).spacing = 20f;
            Set(view, "selectorImages", Enumerable.Range(0, 5).Select(i =>
            {
                var image = Object("SelectorImage" + i, selector, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
                image.rectTransform.sizeDelta = new Vector2(100f, 100f);
                return image;
            }).ToArray());
            var mark = (GameObject)Get(view, "markObject");
            Set(view, "markRect", mark.AddComponent<RectTransform>());
            var blood = (BloodEmitter)Get(view, "bloodEmitter");
            Set(blood, "fadeTime", 1f);
            Set(blood, "bloodImagesList", Enumerable.Range(0, 3).Select(i =>
            {
                var particle = Add<UIPseudoparticle>("Blood" + i, blood.transform);
                Set(particle, "image", particle.gameObject.AddComponent<Image>());
                return particle;
            }).ToList());
            var message = Prefab("InGameMessage", typeof(RectTransform), typeof(CanvasGroup), typeof(InGameMessage));
            Set(message.GetComponent<InGameMessage>(), "messageCanvas", message.GetComponent<CanvasGroup>());
            Set(message.GetComponent<InGameMessage>(), "messageRoot", message.GetComponent<RectTransform>());
            Set(view, "inGameMessagePrefab", message);
            Set(view, "messagePresets", MissionScene.TypedList(typeof(CommonGameView).GetNestedType("MessagePreset", BindingFlags.NonPublic),
                ((MessageType[])Enum.GetValues(typeof(MessageType))).Select(type => Entry(typeof(CommonGameView), "MessagePreset", ("PresetType", type), ("PresetColor", Color.white)))));
            Set(view, "maxMessageCount", 3);
            Set(view, "startedShowTime", 0.5f);
            Set(view, "messageLifeTime", 2f);
            ((Image)Get(view, "rewardVisualizationImagePrefab")).gameObject.AddComponent<RectTransform>();
            Set(view, "rewardVisualizationAnimationCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));

            Add<PlayerHPSliderDisplay>("HPSlider", place);
            var stamina = Add<PlayerStaminaSliderDisplay>("StaminaSlider", place);
            Set(stamina, "blinkerFirstColor", Color.white);
            Set(stamina, "blinkerSecondColor", Color.red);
            Add<PlayerArmorSliderDisplay>("ArmorSlider", place);
            Add<PlayerExperienceSliderDisplay>("ExperienceSlider", place);
            Add<PlayerWeaponDisplay>("WeaponDisplay", place);
            foreach (var item in new[] { "Item/SmallMedkit", "Item/Armor", "Item/RepairKit" })
            {
                Set(Add<PlayerEquipmentItemDisplay>(item, place), "itemType", item);
            }
            var police = Add<PlayerPoliceAggroDisplay>("PoliceAggro", place);
            Set(police, "policeAggroObjects", Enumerable.Range(1, 5).Select(star =>
            {
                var icon = Object("Star" + star, police.transform, typeof(Image), typeof(Animator));
                return new PoliceAggroContainer { policeAggroIcon = icon, PoliceAggroAnimator = icon.GetComponent<Animator>() };
            }).ToArray());
            var map = Add<MapCanvas>("MapCanvas", (RectTransform)Get(view, "mapPanelTransform"));
            Set(map, "mapRange", 50f);
            Set(map, "rotateMap", true);
            Set(map, "drawArrowsWhenOffscreen", true);
        }

        /// <summary>The on-foot controls: the right panels Walking, Swimming and Ragdoll, a crosshair of four parts.</summary>
        private static void BuildDefaultView(Transform canvas)
        {
            var view = Add<DefaultView>("DefaultView", canvas);
            var place = view.transform;
            Set(view, "rightControllPanels", ((RightControllPanelType[])Enum.GetValues(typeof(RightControllPanelType))).Select(type =>
                Entry(typeof(DefaultView), "RightControll", ("Type", type), ("Panel", Object(type + "Panel", place)), ("SprintStatus", type == RightControllPanelType.Walking)))
                .ToArray());
            Set(view, "hitMark", Object("HitMark", place, typeof(RectTransform), typeof(CanvasGroup)).GetComponent<CanvasGroup>());
            var crosshair = (GameObject)Get(view, "crosshair");
            Set(view, "crosshairParts", new[] { Vector2.up, Vector2.down, Vector2.left, Vector2.right }.Select(offset =>
            {
                var part = Object("Part" + offset, crosshair.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
                part.rectTransform.anchoredPosition = offset * 20f;
                return part;
            }).ToArray());
        }

        private static object Entry(Type owner, string nested, params (string Field, object Value)[] fields)
        {
            return MissionScene.Entry(owner.GetNestedType(nested, BindingFlags.Public | BindingFlags.NonPublic), fields);
        }
    }
}
