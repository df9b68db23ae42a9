// Stand-in of the engine's player: the vehicles' data assets (the vehicle database, the car, tank,
// helicopter and wreck models with their presenters and the smart cars' behaviour graphs), built in
// code once, in the plainest form; art is blank.
using System;
using System.Collections.Generic;
using Brarorix.Top.Global.VFX;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.PlayerShoot;
using Brarorix.Top.Mission.SmartCars.Behaviour;
using Brarorix.Top.Mission.SmartCars.Behaviour.Actions;
using Brarorix.Top.Mission.SmartCars.Behaviour.Decisions;
using Brarorix.Top.Mission.UniversalDialing.CollisionEnter;
using Brarorix.Top.Mission.Vehicle;
using Brarorix.Top.Mission.Vehicle.Car;
using Brarorix.Top.Mission.Vehicle.Car.Helpers;
using Brarorix.Top.Mission.Vehicle.Helicopter;
using Brarorix.Top.Mission.Vehicle.Tank;
using Brarorix.Top.Mission.VehicleControl;
using UnityEngine;
using static Player.SceneParts;
using CarBehaviourType = Brarorix.Top.Mission.SmartCars.SmartCarManager.CarBehaviourType;

namespace Player
{
    public static class VehicleData
    {
        public const string Sedan = "Vehicle/Car/Sedan";
        public const string PoliceCar = "Vehicle/Car/Police/Police";
        public const string Tank = "Vehicle/Special/Tank";
        public const string Helicopter = "Vehicle/Special/HelicopterShark";

        /// <summary>The vehicles' bodies' own layer (the first user layer), apart from the ground's Default.</summary>
        public const int VehicleLayer = 8;

        /// <summary>A car's body: 2 wide, 1.5 high, 4.5 long, its pivot under its middle.</summary>
        public static readonly Vector3 CarSize = new Vector3(2f, 1.5f, 4.5f);

        /// <summary>The vehicles: a civilian and a police car, a tank and a helicopter.</summary>
        public static VehicleDatabase Vehicles()
        {
            return Once("Vehicles", () =>
            {
                var database = Asset<VehicleDatabase>("VehicleDatabase");
                Set(database, "entities", new List<VehicleInfo>
                {
                    Car(Sedan, CarBehaviourType.CowardCar), Car(PoliceCar, CarBehaviourType.Police), TankInfo(), HelicopterInfo()
                });
                return database;
            });
        }

        private static T Info<T>(string name, int health, GameObject model) where T : VehicleInfo
        {
            var info = Asset<T>(name);
            Set(info, "vehicleName", name);
            Set(info, "defaultHealth", health);
            Set(info, "model", model);
            Set(info, "destroyedModel", WreckModel());
            var damage = Asset<VehicleDamageEffectParametrs>(name + "/Damage");
            // Past two thirds of the health lost, the vehicle smokes.
            damage.DamageProcentToEffectCurve = AnimationCurve.Linear(0f, 0f, 1f, 1.5f);
            damage.EffectType = new[] { "None", VisualEffectType.VehicleLightSmoke };
            Set(info, "damageEffectParametrs", damage);
            Set(info, "dropRagdollImpulseThreshold", 20000f);
            Set(info, "dropRagdollNPCIfDie", true);
            return info;
        }

        /// <summary>A car: 60–120 km/h for the player, 4–10 m/s in traffic, with the traffic sensor boxes
        /// ahead of it (the deceleration one reaching further) and at its front corners.</summary>
        private static CarInfo Car(string name, CarBehaviourType behaviour)
        {
            var info = Info<CarInfo>(name, 300, CarModel());
            Set(info, "mass", 1200f);
            Set(info, "preferedBehaviourType", behaviour);
            Set(info, "carDimensions", CarSize);
            Set(info, "inCarPlayerAnimator", MissionData.AnimatorController("InCarPlayer"));
            Set(info, "defaultInCarNPCAnimator", MissionData.AnimatorController("InCarNPC"));
            Set(info, "customInCarNPCAnimators", new List<CustomInCarNPCAnimator>());
            info.MinSpeedLimit = 60f;
            info.MaxSpeedLimit = 120f;
            info.fullStopForwardSensorOffset = new Vector3(0f, 0.75f, 3.5f);
            info.fullStopForwardSensorHalfExtends = new Vector3(0.9f, 0.5f, 1.2f);
            info.fullStopLeftSensorOffset = new Vector3(-1.5f, 0.75f, 2.5f);
            info.fullStopLeftSensorHalfExtends = new Vector3(0.5f, 0.5f, 1f);
            info.fullStopRightSensorOffset = new Vector3(1.5f, 0.75f, 2.5f);
            info.fullStopRightSensorHalfExtends = new Vector3(0.5f, 0.5f, 1f);
            info.decelerationForwardSensorOffset = new Vector3(0f, 0.75f, 7f);
            info.decelerationForwardSensorHalfExtends = new Vector3(0.9f, 0.5f, 2.3f);
            info.GearSoundSettings = new GearEngineSoundSettings[0];
            info.BrakeSound = "None";
            info.TrafficEngineSound = "None";
            return info;
        }

        private static TankInfo TankInfo()
        {
            var info = Info<TankInfo>(Tank, 1000, TankModel());
            Set(info, "inTankPlayerAnimator", MissionData.AnimatorController("InTankPlayer"));
            Set(info, "mass", 10000f);
            Set(info, "dimensions", new Vector3(3f, 2f, 6f));
            Set(info, "mainGunWeaponName", "Weapon/VehicleGun");
            info.MinSpeedLimit = 30f;
            info.MaxSpeedLimit = 50f;
            info.BrakeSound = "None";
            return info;
        }

        private static HelicopterInfo HelicopterInfo()
        {
            var info = Info<HelicopterInfo>(Helicopter, 500, HelicopterModel());
            Set(info, "mass", 2000f);
            Set(info, "machineGunName", "Weapon/VehicleGun");
            Set(info, "launcherGunName", "Weapon/VehicleGun");
            Set(info, "inVehiclePlayerAnimator", MissionData.AnimatorController("InHelicopterPlayer"));
            Set(info, "bladeSound", "None");
            return info;
        }

        private static GameObject Child(string name, Transform parent, Vector3 local)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent, false);
            child.transform.localPosition = local;
            return child;
        }

        private static BoxCollider Box(GameObject go, Vector3 center, Vector3 size, bool trigger = false)
        {
            var box = go.AddComponent<BoxCollider>();
            box.center = center;
            box.size = size;
            box.isTrigger = trigger;
            return box;
        }

        private static VehiclePart Part(GameObject root)
        {
            return Set(new VehiclePart(), "root", root);
        }

        /// <summary>A solid body part routing its collisions: a box over the pivot, on the vehicles' layer.</summary>
        private static GameObject Body(string name, Transform parent, Vector3 size, List<Collider> colliders, List<CollisionEnterRouter> routers)
        {
            var body = Child(name, parent, Vector3.zero);
            body.layer = VehicleLayer;
            body.AddComponent<Hittable>();
            body.AddComponent<CollisionEnterRouter>();
            colliders.Add(Box(body, new Vector3(0f, size.y * 0.5f, 0f), size));
            routers.Add(body.GetComponent<CollisionEnterRouter>());
            return body;
        }

        /// <summary>A door on the side (-1 left, 1 right): its hinge, where one stands to open it, the
        /// seat behind it and the cylinder a shot must cross to hit whoever sits there.</summary>
        private static VehicleDoor Door(Transform model, int index, float side, Vector3 size, SitPosition seat)
        {
            var door = new VehicleDoor();
            var x = side * size.x * 0.5f;
            Set(door, "root", Child("Door" + index, model, new Vector3(x, 0.5f, 0.3f)));
            Set(door, "doorJoint", Child("DoorJoint" + index, model, new Vector3(x, 0.5f, 0.8f)).transform);
            var open = Child("OpenPosition" + index, model, new Vector3(x + side * 1f, 0f, 0.3f));
            open.transform.localRotation = Quaternion.LookRotation(new Vector3(side, 0f, 0f));
            Set(door, "openPosition", open.transform);
            Set(door, "playerBringPosition", open.transform);
            Set(door, "sitPosition", Child("SitPosition" + index, model, new Vector3(side * 0.45f, 0.3f, 0f)).transform);
            Set(door, "damageCheckSitPosition", Child("DamageCheck" + index, model, new Vector3(side * 0.45f, 0.9f, 0f)).transform);
            Set(door, "damageCheckCylinderRadius", 0.35f);
            Set(door, "damageCheckCylinderHeight", 1.2f);
            Set(door, "animationEasing", AnimationCurve.Linear(0f, 0f, 1f, 1f));
            Set(door, "sitPositionEnum", seat);
            Set(door, "humanoidIKFollowTargets", new HumanoidIKFollowTargets());
            return door;
        }

        /// <summary>A car's model: a simple and a complex body, back lights, two doors (driver on the
        /// left), the vehicle, the waypoint detector at its nose and the point damage smokes from.</summary>
        public static GameObject CarModel()
        {
            return Once("Model/Car", () =>
            {
                var model = Prefab("CarModel");
                model.AddComponent<VehicleParent>();
                var helper = model.AddComponent<CarModelHelper>();
                var colliders = new List<Collider>();
                var routers = new List<CollisionEnterRouter>();
                var simple = Body("SimpleBody", model.transform, CarSize, colliders, routers);
                var complex = Body("ComplexBody", model.transform, CarSize, colliders, routers);
                helper.SimpleBody = Part(simple);
                helper.ComplexBody = Part(complex);
                helper.BackLights = Part(Child("BackLights", model.transform, new Vector3(0f, 0.8f, -CarSize.z * 0.5f)));
                helper.AllColliders = colliders.ToArray();
                helper.CollisionEnterRouters = routers.ToArray();
                helper.Hittables = new[] { simple.GetComponent<Hittable>(), complex.GetComponent<Hittable>() };
                helper.Doors = new[] { Door(model.transform, 0, -1f, CarSize, SitPosition.Driver), Door(model.transform, 1, 1f, CarSize, SitPosition.FirstPassenger) };
                helper.Vehicle = model.GetComponent<VehicleParent>();
                helper.WayPointDetector = Child("WayPointDetector", model.transform, new Vector3(0f, 0.5f, CarSize.z * 0.5f)).transform;
                helper.DamageParticlePoint = Child("DamageParticlePoint", model.transform, new Vector3(0f, 1f, CarSize.z * 0.4f)).transform;
                return model;
            });
        }

        /// <summary>A tank's model: the hull, its hatch, the turret on a hinge with the barrel and its
        /// muzzle, and the tracks over one suspended wheel.</summary>
        public static GameObject TankModel()
        {
            return Once("Model/Tank", () =>
            {
                var size = new Vector3(3f, 2f, 6f);
                var model = Prefab("TankModel");
                model.AddComponent<VehicleParent>();
                var helper = model.AddComponent<TankModelHelper>();
                var colliders = new List<Collider>();
                var routers = new List<CollisionEnterRouter>();
                var hull = Body("Hull", model.transform, size, colliders, routers);
                helper.AllColliders = colliders.ToArray();
                helper.CollisionEnterRouters = routers.ToArray();
                helper.Hittables = new[] { hull.GetComponent<Hittable>() };
                helper.Doors = new[] { Door(model.transform, 0, -1f, size, SitPosition.Driver) };
                helper.Vehicle = model.GetComponent<VehicleParent>();

                // The turret's body hangs on the hull's by its hinge: it has no weight of its own.
                var turret = Child("Turret", model.transform, new Vector3(0f, size.y, 0f));
                turret.AddComponent<Rigidbody>().useGravity = false;
                turret.AddComponent<HingeJoint>();
                turret.AddComponent<VehicleTurret>();
                var barrel = Child("Barrel", turret.transform, new Vector3(0f, 0.5f, 1f));
                var muzzle = Child("Muzzle", barrel.transform, new Vector3(0f, 0f, 3f));
                var gun = turret.GetComponent<VehicleTurret>();
                Set(gun, "turretBarrel", barrel.transform);
                Set(gun, "firePositionTransforms", new[] { muzzle.transform });
                Set(gun, "turretRigidBody", turret.GetComponent<Rigidbody>());
                Set(gun, "turretJoint", turret.GetComponent<HingeJoint>());
                Set(gun, "forceMode", ForceMode.Acceleration);
                Set(gun, "towerStartLocalPosition", turret.transform.localPosition);
                Set(gun, "towerStartLocalRotation", Quaternion.identity);
                Set(gun, "barrelStartLocalRotation", Quaternion.identity);
                helper.MainGun = gun;

                var tracks = Child("Tracks", model.transform, Vector3.zero).AddComponent<TracksVisualisator>();
                var suspensionObject = Child("Suspension", tracks.transform, new Vector3(-1.2f, 0.5f, 0f));
                var suspension = suspensionObject.AddComponent<Suspension>();
                suspension.wheel = suspensionObject.AddComponent<Wheel>();
                suspension.wheel.actualRadius = 0.5f;
                suspension.springDirection = Vector3.down;
                suspension.upDir = Vector3.up;
                suspension.forwardDir = Vector3.forward;
                Set(tracks, "visualisationContents", new[]
                {
                    new VisualisationContent { Suspension = suspension, WheelModel = Child("Wheel", tracks.transform, Vector3.zero).transform, TrackBone = Child("TrackBone", tracks.transform, Vector3.zero).transform }
                });
                Set(tracks, "trackRenderers", new Renderer[0]);
                return model;
            });
        }

        /// <summary>A helicopter's model: its bodies and blades, the pilot's seat, the guns' fire points
        /// and the sensor under it that feels the ground.</summary>
        public static GameObject HelicopterModel()
        {
            return Once("Model/Helicopter", () =>
            {
                var size = new Vector3(3f, 2.5f, 8f);
                var model = Prefab("HelicopterModel");
                var helper = model.AddComponent<HelicopterModelHelper>();
                var colliders = new List<Collider>();
                var routers = new List<CollisionEnterRouter>();
                helper.SimpleBody = Part(Body("SimpleBody", model.transform, size, colliders, routers));
                helper.ComplexBody = Part(Body("ComplexBody", model.transform, size, colliders, routers));
                var blades = Child("BladeBody", model.transform, new Vector3(0f, size.y, 0f));
                Box(blades, new Vector3(0f, 0.2f, 0f), new Vector3(10f, 0.2f, 10f));
                helper.BladeBody = Part(blades);
                helper.CollisionEnterRouters = routers.ToArray();
                helper.BladeBig = Child("BladeBig", blades.transform, Vector3.zero).transform;
                helper.BladeSmall = Child("BladeSmall", model.transform, new Vector3(0f, 1.5f, -size.z * 0.5f)).transform;
                helper.BladeRotationSpeed = 720f;
                Set(helper, "sitPosition", Child("SitPosition", model.transform, new Vector3(0f, 0.5f, 1.5f)).transform);
                Set(helper, "machineGunFirePoints", new[] { Child("MachineGun", model.transform, new Vector3(0f, 0.3f, size.z * 0.5f)).transform });
                Set(helper, "launchGunFirePoints", new[] { Child("LauncherLeft", model.transform, new Vector3(-1.5f, 0.8f, 1f)).transform,
                    Child("LauncherRight", model.transform, new Vector3(1.5f, 0.8f, 1f)).transform });
                var sensor = Child("Sensor", model.transform, Vector3.zero);
                sensor.AddComponent<HelicopterSensor>();
                sensor.layer = LayerMask.NameToLayer("Ignore Raycast");
                Box(sensor, Vector3.zero, new Vector3(size.x, 0.2f, size.z), true);
                Set(helper, "sensor", sensor.GetComponent<HelicopterSensor>());
                return model;
            });
        }

        /// <summary>The wreck every vehicle leaves: a burnt box.</summary>
        public static GameObject WreckModel()
        {
            return Once("Model/Wreck", () =>
            {
                var model = Prefab("WreckModel");
                // On the vehicles' layer, as their bodies: traffic does not spawn onto a wreck.
                model.layer = VehicleLayer;
                Box(model, new Vector3(0f, CarSize.y * 0.4f, 0f), new Vector3(CarSize.x, CarSize.y * 0.8f, CarSize.z));
                return model;
            });
        }

        /// <summary>A presenter prefab: a body when it has one, the presenter (its fields naming those
        /// components point at them, the others are filled) and, when it has a vehicle source, the
        /// trigger around the vehicle the player gets in by.</summary>
        private static T Presenter<T>(string name, Vector3 size, params Type[] components) where T : Component
        {
            return Once("Presenter/" + name, () =>
            {
                var presenter = MissionScene.Own<T>(Prefab(name, components));
                Set(presenter, "initPoolCount", 1);
                var source = presenter.GetComponentInChildren<VehicleSource>(true);
                if (source != null)
                {
                    // Shots, blasts and the camera's focus look through the trigger.
                    source.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
                    Box(source.gameObject, new Vector3(0f, size.y * 0.5f, 0f), size + new Vector3(2f, 0.5f, 1f), true);
                }
                return presenter;
            });
        }

        /// <summary>The car the player or a driver drives: a body, its vehicle source and five sensor triggers.</summary>
        public static ComplexCarPresenter ComplexCarPresenter()
        {
            return Once("Presenter/ComplexCarPresenter/Sensors", () =>
            {
                var presenter = Presenter<ComplexCarPresenter>("ComplexCarPresenter", CarSize, typeof(Rigidbody));
                foreach (var field in new[] { "frontSensor", "leftSensor", "leftSideSensor", "rightSensor", "rightSideSensor" })
                {
                    var sensor = (CarSensor)Get(presenter, field);
                    sensor.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
                    Set(sensor, "trigger", Box(sensor.gameObject, Vector3.zero, Vector3.one, true));
                }
                return presenter;
            });
        }

        /// <summary>Traffic's car moved by its transform: its vehicle source and its four sensor points.</summary>
        public static SimpleCarPresenter SimpleCarPresenter()
        {
            return Once("Presenter/SimpleCarPresenter/Sensors", () => Sensors(Presenter<SimpleCarPresenter>("SimpleCarPresenter", CarSize)));
        }

        public static PhysicsCarPresenter PhysicsCarPresenter()
        {
            return Once("Presenter/PhysicsCarPresenter/Sensors", () => Sensors(Presenter<PhysicsCarPresenter>("PhysicsCarPresenter", CarSize, typeof(Rigidbody))));
        }

        /// <summary>A traffic car's sensor points, children that the car's info places.</summary>
        private static T Sensors<T>(T presenter) where T : SimpleCarPresenter
        {
            foreach (var field in new[] { "fullStopForwardSensor", "fullStopLeftSensor", "fullStopRightSensor", "decelerationForwardSensor" })
            {
                Set(presenter, field, Child(field, presenter.transform, Vector3.zero).transform);
            }
            return presenter;
        }

        public static ComplexTankPresenter ComplexTankPresenter()
        {
            return Presenter<ComplexTankPresenter>("ComplexTankPresenter", new Vector3(3f, 2f, 6f), typeof(Rigidbody));
        }

        public static ComplexHelicopterPresenter ComplexHelicopterPresenter()
        {
            return Presenter<ComplexHelicopterPresenter>("ComplexHelicopterPresenter", new Vector3(3f, 2.5f, 8f), typeof(Rigidbody));
        }

        /// <summary>A wreck weighs as a car, so the blast throws it a few metres up.</summary>
        public static DestroyedCarPresenter DestroyedCarPresenter()
        {
            return Once("Presenter/DestroyedCarPresenter/Mass", () =>
            {
                var presenter = Presenter<DestroyedCarPresenter>("DestroyedCarPresenter", CarSize, typeof(Rigidbody));
                presenter.GetRigidBody().mass = 1200f;
                return presenter;
            });
        }

        /// <summary>The smart cars' graphs, each for a car with a living driver: the police chase the
        /// wanted player and get out near him, a quest car drives the quest's waypoints and then follows
        /// the player, a coward drives off to the far roads.</summary>
        public static Array Behaviours(Type entryType)
        {
            return Once("Behaviours", () =>
            {
                var entries = Array.CreateInstance(entryType, 3);
                entries.SetValue(Entry(entryType, ("Type", CarBehaviourType.Police), ("Graph", PoliceGraph())), 0);
                entries.SetValue(Entry(entryType, ("Type", CarBehaviourType.QuestChaseCar), ("Graph", ChaseGraph())), 1);
                entries.SetValue(Entry(entryType, ("Type", CarBehaviourType.CowardCar), ("Graph", CowardGraph())), 2);
                return entries;
            });
        }

        private static CarBehaviourState State(string name, params CarAction[] actions)
        {
            var state = Asset<CarBehaviourState>(name);
            state.Actions = actions;
            state.Transitions = new CarBehaviourState.Transition[0];
            return state;
        }

        private static void Go(CarBehaviourState from, CarDecision decision, CarBehaviourState to, bool when = true)
        {
            var transitions = new List<CarBehaviourState.Transition>(from.Transitions)
            {
                new CarBehaviourState.Transition { Decision = decision, TrueState = when ? to : null, FalseState = when ? null : to }
            };
            from.Transitions = transitions.ToArray();
        }

        /// <summary>A graph's first state: the car stands until a living driver sits in it.</summary>
        private static CarBehaviourState Parked(CarBehaviourState then)
        {
            var parked = State("Parked", Step<StopCar>());
            Go(parked, Step<DriverIsDead>(), then, false);
            return parked;
        }

        private static T Step<T>(params (string Field, object Value)[] fields) where T : ScriptableObject
        {
            var step = Asset<T>(typeof(T).Name);
            foreach (var (field, value) in fields)
            {
                Set(step, field, value);
            }
            return step;
        }

        private static CarBehaviourGraph Graph(string name, CarBehaviourState start)
        {
            var graph = Asset<CarBehaviourGraph>(name);
            graph.StartState = start;
            return graph;
        }

        private static CarBehaviourGraph PoliceGraph()
        {
            var patrol = State("Patrol", Step<StopCar>());
            var request = State("RequestPath");
            var wait = State("WaitPath");
            var chase = State("Chase");
            var getOut = State("GetOut", Step<StopCar>(), Step<EjectNPCFromCar>());
            Go(patrol, Step<PoliceStarsGraterThan>(("policeStars", 0)), request);
            Go(request, Step<CreatePathRequestToPlayer>(), wait);
            Go(wait, Step<GetPathToPlayer>(), chase);
            Go(chase, Step<DistanceToPlayer>(("distance", 20f)), getOut);
            Go(chase, Step<TargetWayPointReached>(), request);
            return Graph("PoliceGraph", Parked(patrol));
        }

        private static CarBehaviourGraph ChaseGraph()
        {
            var questWay = State("QuestWay");
            var drive = State("DriveQuestWay");
            var request = State("RequestPath");
            var wait = State("WaitPath");
            var chase = State("Chase");
            Go(questWay, Step<GetPathFromQuestManager>(), drive);
            Go(drive, Step<TargetWayPointReached>(), request);
            Go(request, Step<CreatePathRequestToPlayer>(), wait);
            Go(wait, Step<GetPathToPlayer>(), chase);
            Go(chase, Step<WaitTimeDecision>(("waitTime", 1f)), request);
            return Graph("QuestChaseCarGraph", Parked(questWay));
        }

        private static CarBehaviourGraph CowardGraph()
        {
            var request = State("RequestPath");
            var wait = State("WaitPath");
            var flee = State("Flee");
            Go(request, Step<CreatePathRequestToRandomInactiveSector>(), wait);
            Go(wait, Step<GetPathFromRequest>(), flee);
            Go(flee, Step<TargetWayPointReached>(), request);
            return Graph("CowardCarGraph", Parked(request));
        }
    }
}
