// Stand-in of the engine's player: the mission scenes (Mission0 and TutorialMission, one builder),
// built in code. The SceneContext comes first; each [Singleton] manager sits on its own root, the
// player's presenters under the PlayerManager, the camera's behaviours under the CameraManager; the
// SceneCanvas root holds the HUD views, built active (each view hides itself until opened).
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.SectorManager;
using Brarorix.Top.Common.Stats;
using Brarorix.Top.Global.Sound;
using Brarorix.Top.Global.VFX;
using Brarorix.Top.Mission.Actor.DefaultActor;
using Brarorix.Top.Mission.Actor.FreeFallActor;
using Brarorix.Top.Mission.Actor.RagdollActor;
using Brarorix.Top.Mission.Actor.SwimmingActor;
using Brarorix.Top.Mission.Actor;
using Brarorix.Top.Mission.Camera.Behaviour;
using Brarorix.Top.Mission.Camera;
using Brarorix.Top.Mission.Explosion;
using Brarorix.Top.Mission.Inventory;
using Brarorix.Top.Mission.NPC;
using Brarorix.Top.Mission.Pickups;
using Brarorix.Top.Mission.Player.ExpManager;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.PlayerShoot;
using Brarorix.Top.Mission.RuntimeID;
using Brarorix.Top.Mission.TargetMark;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using Brarorix.Top.Mission.UniversalDialing;
using Brarorix.Top.Mission.WaterManager;
using UnityEngine.AI;
using UnityEngine;
using static Player.SceneParts;

namespace Player
{
    public static partial class MissionScene
    {
        /// <summary>Where the player starts, on the location's ground inside its sector grid.</summary>
        public static readonly Vector3 PlayerStart = new Vector3(0f, 0f, 0f);

        /// <summary>What the mission's queries meet: the layer Default (the ground, walls, props, people)
        /// and the vehicles' bodies.</summary>
        private static readonly LayerMask Solid = LayerMask.GetMask("Default") | 1 << VehicleData.VehicleLayer;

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
            Set(player, "animatorAvatar", Blank<Avatar>("PlayerAvatar"));
            Set(player, "damageReducers", new[]
            {
                Reducer(StatTypes.BulletsDefence, DamageType.Bullet), Reducer(StatTypes.MeleeDefence, DamageType.Blunt, DamageType.Slice),
                Reducer(StatTypes.ExplosionDefence)
            });
            Set(player, "groundedLayerMask", Solid);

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

        /// <summary>The CameraManager with the main camera, the low-city camera and its behaviours
        /// (third person first: the default mode), the camera's dummy and its underwater overlay.</summary>
        private static void BuildCamera()
        {
            var manager = Manager<CameraManager>();
            var camera = Add<Camera>("MainCamera", manager.transform);
            camera.gameObject.tag = "MainCamera";
            camera.transform.position = PlayerStart + new Vector3(0f, 2f, -4f);
            var lowCityCamera = Add<Camera>("LowCityCamera", camera.transform);
            manager.UnityCamera = camera;
            manager.UnityLowCityCamera = lowCityCamera;
            Set(manager, "focusLayerMask", Solid);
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
            Set(fall, "defaultConfig", Configs(typeof(FreeFallCameraBehaviour), ("Default", 0f)).GetValue(0));
            var swim = Add<SwimmingCameraBehaviour>("SwimmingCameraBehaviour", manager.transform);
            Behaviour(swim, curve, fov, ("headOffset", new Vector3(0f, 0.5f, 0f)), ("rotationSpeed", 5f), ("rotateToTargetTimeOut", 2f),
                ("rightOffset", 0f), ("distance", 4f), ("speedMultiplier", 1f), ("configs", Configs(typeof(SwimmingCameraBehaviour))));
            var dialog = Add<DialogCameraBehaviour>("DialogCameraBehaviour", manager.transform);
            dialog.Offset = new Vector3(0f, 1.6f, 0f);
            dialog.Distance = 2f;
            foreach (var type in new[] { typeof(ThirdPersonCarCameraBehaviour), typeof(ThirdPersonTankCameraBehaviour), typeof(CarInWaterCameraBehaviour) })
            {
                var vehicle = Object(type.Name, manager.transform, type).GetComponent(type);
                Behaviour(vehicle, curve, fov, ("cameraTargetOffset", new Vector3(0f, 2f, 0f)), ("maxSpeedForElongation", 30f), ("speedMult", 1f));
            }

            Set(Manager<CameraDummy>(), "obstacleLayerMask", Solid);
            Set(Manager<UnderwaterVisualEffect>(), "overlay", Object("UnderwaterOverlay", camera.transform));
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
            var type = NestedType(behaviour, "Config") ?? NestedType(behaviour.BaseType, "Config");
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
            Set(Manager<PlayerShootManager>(), "shootLayerMask", Solid);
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
            Set(explosions, "explosionLayerMask", Solid);
            Set(explosions, "checkHidingLayerMask", Solid);
            Set(explosions, "explosionParametrs", new[] { ExplosionType.Grenade, ExplosionType.Car, ExplosionType.Aerostat }
                .Select(type => Nested<ExplosionManager>("ExplosionParametrs", ("Type", type), ("Range", 8f), ("MaxDamage", 100f), ("MaxForce", 500f),
                    ("ApplyForceMode", ForceMode.Impulse), ("DmgType", DamageType.Fire), ("EffectType", VisualEffectType.ExplosionFire), ("SoundType", SoundType.FireExplosion))).ToArray());
            var water = Manager<WaterManager>();
            Set(water, "findWaterOnStart", true);
            Set(water, "walkOffset", 0.5f);
            Set(water, "swimOffset", 1.2f);
            Set(water, "underwaterOffset", 2f);
            Set(water, "underwaterCameraBackgroundColor", new Color(0f, 0.2f, 0.3f, 1f));
            Manager<TargetMarkManager>();
            Set(Manager<SectorManager>(), "sectorNetBounds", SectorNet);
            Manager<UniversalDialer>();
            Manager<RuntimeGeneratorID>();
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
                        // Only this same object is searched, and the first component of the
                        // field's type is taken; a Unity scene can serialize a reference to a
                        // component on any object, so this loop links no field to another object's
                        // component.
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

    }
}
