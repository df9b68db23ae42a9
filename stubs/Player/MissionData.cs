// Stand-in of the engine's player: the mission's data assets (the player's models, weapon models,
// animator controllers, physic materials and pickups), built in code once, in the plainest form;
// art is blank.
using System;
using System.Collections.Generic;
using Brarorix.Top.Common.Clothes;
using Brarorix.Top.Common.Weapon;
using Brarorix.Top.Mission.Aerostat;
using Brarorix.Top.Mission.Ambient;
using Brarorix.Top.Mission.Common;
using Brarorix.Top.Mission.NPC;
using Brarorix.Top.Mission.Vehicle.Car;
using Brarorix.Top.Mission.Vehicle.Helicopter;
using Brarorix.Top.Mission.Vehicle.Tank;
using Brarorix.Top.Mission.Pickups;
using Brarorix.Top.Mission.Pickups.Database;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.PlayerShoot;
using Brarorix.Top.Mission.UniversalDialing.CollisionEnter;
using UnityEngine;
using static Player.SceneParts;

namespace Player
{
    public static class MissionData
    {
        /// <summary>The bones a humanoid model carries, each under its parent (null: the model's root).</summary>
        private static readonly (HumanBodyBones Bone, HumanBodyBones? Parent, Vector3 Local)[] Skeleton =
        {
            (HumanBodyBones.Hips, null, new Vector3(0f, 1f, 0f)),
            (HumanBodyBones.Spine, HumanBodyBones.Hips, new Vector3(0f, 0.15f, 0f)),
            (HumanBodyBones.Chest, HumanBodyBones.Spine, new Vector3(0f, 0.2f, 0f)),
            (HumanBodyBones.Neck, HumanBodyBones.Chest, new Vector3(0f, 0.25f, 0f)),
            (HumanBodyBones.Head, HumanBodyBones.Neck, new Vector3(0f, 0.1f, 0f)),
            (HumanBodyBones.LeftUpperArm, HumanBodyBones.Chest, new Vector3(-0.2f, 0.2f, 0f)),
            (HumanBodyBones.LeftLowerArm, HumanBodyBones.LeftUpperArm, new Vector3(0f, -0.28f, 0f)),
            (HumanBodyBones.LeftHand, HumanBodyBones.LeftLowerArm, new Vector3(0f, -0.25f, 0f)),
            (HumanBodyBones.RightUpperArm, HumanBodyBones.Chest, new Vector3(0.2f, 0.2f, 0f)),
            (HumanBodyBones.RightLowerArm, HumanBodyBones.RightUpperArm, new Vector3(0f, -0.28f, 0f)),
            (HumanBodyBones.RightHand, HumanBodyBones.RightLowerArm, new Vector3(0f, -0.25f, 0f)),
            (HumanBodyBones.LeftUpperLeg, HumanBodyBones.Hips, new Vector3(-0.1f, -0.05f, 0f)),
            (HumanBodyBones.LeftLowerLeg, HumanBodyBones.LeftUpperLeg, new Vector3(0f, -0.45f, 0f)),
            (HumanBodyBones.LeftFoot, HumanBodyBones.LeftLowerLeg, new Vector3(0f, -0.42f, 0f)),
            (HumanBodyBones.LeftToes, HumanBodyBones.LeftFoot, new Vector3(0f, -0.06f, 0.12f)),
            (HumanBodyBones.RightUpperLeg, HumanBodyBones.Hips, new Vector3(0.1f, -0.05f, 0f)),
            (HumanBodyBones.RightLowerLeg, HumanBodyBones.RightUpperLeg, new Vector3(0f, -0.45f, 0f)),
            (HumanBodyBones.RightFoot, HumanBodyBones.RightLowerLeg, new Vector3(0f, -0.42f, 0f)),
            (HumanBodyBones.RightToes, HumanBodyBones.RightFoot, new Vector3(0f, -0.06f, 0.12f))
        };

        /// <summary>The ragdoll's bodies: a box on each of these bones.</summary>
        private static readonly HumanBodyBones[] RagdollBodies =
        {
            HumanBodyBones.Hips, HumanBodyBones.Chest, HumanBodyBones.Head, HumanBodyBones.LeftUpperLeg, HumanBodyBones.RightUpperLeg
        };

        /// <summary>The material the player's skinned parts and the clothes share.</summary>
        public static Material SkinMaterial => Once("SkinMaterial", () => new Material((Shader)null) { name = "PlayerSkin" });

        private static readonly Dictionary<string, object> built = new Dictionary<string, object>();

        private static T Once<T>(string key, Func<T> build)
        {
            if (!built.TryGetValue(key, out var value) || (value is UnityEngine.Object asset && asset == null))
            {
                value = build();
                built[key] = value;
            }
            return (T)value;
        }

        /// <summary>The player's model of the type: a capsule on its root routed to the presenter, the
        /// humanoid bones, a weapon placeholder in the right hand, a renderer per clothes slot; the
        /// ragdoll model has a body on each of its main bones.</summary>
        public static GameObject PlayerModel(PlayerModelType type)
        {
            return Once("PlayerModel/" + type, () =>
            {
                var model = Prefab("PlayerModel" + type, typeof(CapsuleCollider), typeof(CollisionEnterRouter), typeof(Animator), typeof(PlayerModelHelper));
                var capsule = model.GetComponent<CapsuleCollider>();
                capsule.center = new Vector3(0f, 0.9f, 0f);
                capsule.height = 1.8f;
                capsule.radius = 0.3f;
                model.GetComponent<Animator>().avatar = Blank<Avatar>("PlayerAvatar");
                var helper = model.GetComponent<PlayerModelHelper>();

                var bones = Bones(model.transform);
                var weaponPlaceholder = Object("WeaponPlaceholder", bones[HumanBodyBones.RightHand], typeof(WeaponPlaceholderPseudoTag));
                var colliders = new List<Collider> { capsule };
                var bodies = new List<Rigidbody>();
                var routers = new List<CollisionEnterRouter> { model.GetComponent<CollisionEnterRouter>() };
                var hittables = new List<Hittable>();
                foreach (var bone in RagdollBodies)
                {
                    var hittable = bones[bone].gameObject.AddComponent<Hittable>();
                    hittable.BodyPart = bone == HumanBodyBones.Head ? BodyPartType.Head : BodyPartType.Body;
                    hittables.Add(hittable);
                    if (type == PlayerModelType.Ragdoll)
                    {
                        var box = bones[bone].gameObject.AddComponent<BoxCollider>();
                        box.size = new Vector3(0.25f, 0.25f, 0.25f);
                        colliders.Add(box);
                        bodies.Add(bones[bone].gameObject.AddComponent<Rigidbody>());
                        routers.Add(bones[bone].gameObject.AddComponent<CollisionEnterRouter>());
                    }
                }
                if (type == PlayerModelType.Ragdoll)
                {
                    // The ragdoll lies on its bodies: its root capsule only answers queries.
                    capsule.isTrigger = true;
                }

                helper.BodyBones = new List<BodyBone>();
                foreach (var pair in bones)
                {
                    helper.BodyBones.Add(new BodyBone { BoneType = pair.Key, Transform = pair.Value });
                }
                helper.Rigidbodies = bodies.ToArray();
                helper.Colliders = colliders.ToArray();
                helper.Hittables = hittables.ToArray();
                helper.CollisionEnterRouters = routers.ToArray();
                helper.WeaponPlaceholder = weaponPlaceholder.transform;

                // Two skinned parts of one material: the body and the head slots.
                var slots = new List<PlayerModelHelper.ClotheObjectsInfo>();
                foreach (var slot in new[] { ClothesSlot.Body, ClothesSlot.Head })
                {
                    var part = Object(slot + "Slot", model.transform, typeof(SkinnedMeshRenderer));
                    var renderer = part.GetComponent<SkinnedMeshRenderer>();
                    renderer.sharedMesh = new Mesh { name = "Player" + slot };
                    renderer.sharedMaterial = SkinMaterial;
                    renderer.rootBone = bones[HumanBodyBones.Hips];
                    slots.Add(new PlayerModelHelper.ClotheObjectsInfo { slot = slot, placeHolder = part.transform, renderer = renderer });
                }
                Set(helper, "clotheObjectsInfo", slots);
                return model;
            });
        }

        private static Dictionary<HumanBodyBones, Transform> Bones(Transform root)
        {
            var bones = new Dictionary<HumanBodyBones, Transform>();
            foreach (var (bone, parent, local) in Skeleton)
            {
                var t = new GameObject(bone.ToString()).transform;
                t.SetParent(parent.HasValue ? bones[parent.Value] : root, false);
                t.localPosition = local;
                bones[bone] = t;
            }
            return bones;
        }

        /// <summary>A weapon's model: a muzzle at its front (every weapon model has one).</summary>
        public static GameObject WeaponModel(string name)
        {
            var model = Prefab(name);
            Object("Muzzle", model.transform, typeof(WeaponMuzzlePseudoTag)).transform.localPosition = new Vector3(0f, 0f, 0.3f);
            return model;
        }

        public static AnimatorOverrideController AnimatorController(string name)
        {
            return Once("Animator/" + name, () =>
            {
                var controller = new AnimatorOverrideController(Blank<RuntimeAnimatorController>(name + "Base")) { name = name };
                return controller;
            });
        }

        public static PhysicMaterial Friction(string name)
        {
            return Once("PhysicMaterial/" + name, () => Blank<PhysicMaterial>(name));
        }

        /// <summary>The pickups: money and ammo that spawners and drops name, a model each with its pivot.</summary>
        public static PickupDatabase Pickups()
        {
            return Once("Pickups", () =>
            {
                var database = Asset<PickupDatabase>("PickupDatabase");
                Set(database, "entities", new List<PickupInfo>
                {
                    Pickup<CurrencyPickup>("Pickup/Money", ("currencyName", "Currency/Money")),
                    Pickup<AmmoPickup>("Pickup/Ammo9mm", ("ammoName", "Ammo/9mm"))
                });
                return database;
            });
        }

        private static T Pickup<T>(string name, params (string Field, object Value)[] fields) where T : PickupInfo
        {
            var pickup = Asset<T>(name);
            Set(pickup, "pickupName", name);
            Set(pickup, "soundType", "");
            var model = Prefab(name, typeof(PickupObject));
            Set(model.GetComponent<PickupObject>(), "rotatePivot", Object("Pivot", model.transform).transform);
            Set(pickup, "modelPrefab", model);
            foreach (var (field, value) in fields)
            {
                Set(pickup, field, value);
            }
            return pickup;
        }

        /// <summary>A presenter prefab: the components on its root, then the presenter, whose fields that
        /// name one of those components point at it; other references are filled.</summary>
        private static T Presenter<T>(string name, params Type[] components) where T : Component
        {
            return Once("Presenter/" + name, () =>
            {
                var go = Prefab(name, components);
                return MissionScene.Own<T>(go);
            });
        }

        /// <summary>A vehicle presenter's pool starts with one copy.</summary>
        private static T Pooled<T>(T presenter) where T : Component
        {
            return Set(presenter, "initPoolCount", 1);
        }

        public static DummyNPCPresenter DummyNPCPresenter()
        {
            return Presenter<DummyNPCPresenter>("DummyNPCPresenter", typeof(Animator), typeof(CapsuleCollider));
        }

        /// <summary>A smart NPC: a body, a capsule and three sensors (front, left, right) reporting to it.</summary>
        public static SmartNPCPresenter SmartNPCPresenter()
        {
            return Once("Presenter/SmartNPCPresenter", () =>
            {
                var presenter = MissionScene.Own<SmartNPCPresenter>(Prefab("SmartNPCPresenter", typeof(Rigidbody), typeof(Animator), typeof(CapsuleCollider)));
                var sensors = new List<SmartNPCCollisionSensor>();
                foreach (CollisionSensorType type in Enum.GetValues(typeof(CollisionSensorType)))
                {
                    var sensor = MissionScene.Own<SmartNPCCollisionSensor>(Object(type + "Sensor", presenter.transform, typeof(BoxCollider)));
                    sensor.GetComponent<BoxCollider>().isTrigger = true;
                    Set(sensor, "sensorType", type);
                    Set(sensor, "presenterReciever", presenter);
                    sensors.Add(sensor);
                }
                Set(presenter, "collisionSensors", sensors.ToArray());
                return presenter;
            });
        }

        public static RagdollNPCPresenter RagdollNPCPresenter()
        {
            return Presenter<RagdollNPCPresenter>("RagdollNPCPresenter", typeof(Animator), typeof(CapsuleCollider));
        }

        public static TransportNPCPresenter TransportNPCPresenter()
        {
            return Presenter<TransportNPCPresenter>("TransportNPCPresenter", typeof(Animator), typeof(CapsuleCollider));
        }

        /// <summary>The car the player or a driver drives: a body, its vehicle source and five sensor triggers.</summary>
        public static ComplexCarPresenter ComplexCarPresenter()
        {
            return Once("Presenter/ComplexCarPresenter", () =>
            {
                var presenter = MissionScene.Own<ComplexCarPresenter>(Prefab("ComplexCarPresenter", typeof(Rigidbody)));
                Pooled(presenter);
                foreach (var field in new[] { "frontSensor", "leftSensor", "leftSideSensor", "rightSensor", "rightSideSensor" })
                {
                    var sensor = (CarSensor)Get(presenter, field);
                    var trigger = sensor.gameObject.AddComponent<BoxCollider>();
                    trigger.isTrigger = true;
                    Set(sensor, "trigger", trigger);
                }
                return presenter;
            });
        }

        public static SimpleCarPresenter SimpleCarPresenter()
        {
            return Pooled(Presenter<SimpleCarPresenter>("SimpleCarPresenter", typeof(BoxCollider)));
        }

        public static PhysicsCarPresenter PhysicsCarPresenter()
        {
            return Pooled(Presenter<PhysicsCarPresenter>("PhysicsCarPresenter", typeof(Rigidbody), typeof(BoxCollider)));
        }

        public static ComplexTankPresenter ComplexTankPresenter()
        {
            return Pooled(Presenter<ComplexTankPresenter>("ComplexTankPresenter", typeof(Rigidbody)));
        }

        public static ComplexHelicopterPresenter ComplexHelicopterPresenter()
        {
            return Pooled(Presenter<ComplexHelicopterPresenter>("ComplexHelicopterPresenter", typeof(Rigidbody)));
        }

        public static DestroyedCarPresenter DestroyedCarPresenter()
        {
            return Pooled(Presenter<DestroyedCarPresenter>("DestroyedCarPresenter", typeof(Rigidbody)));
        }

        /// <summary>A balloon: an animator and its rope.</summary>
        public static Ballon Ballon()
        {
            var ballon = Presenter<Ballon>("Ballon", typeof(Animator), typeof(LineRenderer));
            Set(ballon, "startLiftForce", 2f);
            return Set(ballon, "blowAnimationTime", 0.5f);
        }

        /// <summary>The location's ambience: the city and the beach by their points, the park by its box.</summary>
        public static AmbientDatabase Ambient()
        {
            return Once("Ambient", () =>
            {
                var database = Asset<AmbientDatabase>("AmbientDatabase");
                database.ambientSounds = AmbientSounds;
                Set(database, "entities", new List<LocationAmbient>
                {
                    new LocationAmbient
                    {
                        LocationName = "SkyscraperCity",
                        PointSoundList = new List<PointSound>
                        {
                            new PointSound { Position = new Vector3(0f, 0f, 50f), SoundString = "Ambient/City" },
                            new PointSound { Position = new Vector3(60f, 0f, -100f), SoundString = "Ambient/Beach" }
                        },
                        BoundSoundList = new List<BoundSound>
                        {
                            new BoundSound { SoundString = "Ambient/CityPark1", Min = new Vector3(-80f, -10f, -80f), Max = new Vector3(-40f, 30f, -40f) }
                        }
                    }
                });
                return database;
            });
        }

        /// <summary>The sounds the location's ambience plays.</summary>
        public static readonly string[] AmbientSounds = { "Ambient/City", "Ambient/Beach", "Ambient/CityPark1" };

        public static T Blank<T>(string name) where T : UnityEngine.Object
        {
            var blank = (T)Activator.CreateInstance(typeof(T), true);
            blank.name = name;
            return blank;
        }
    }
}
