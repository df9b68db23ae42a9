// Stand-in of the engine's player: the mission's data assets (the player's models, weapon models,
// animator controllers, physic materials and pickups), built in code once, in the plainest form;
// art is blank.
using System;
using System.Collections.Generic;
using Brarorix.Top.Common.Clothes;
using Brarorix.Top.Common.Weapon;
using Brarorix.Top.Mission.Aerostat;
using Brarorix.Top.Mission.Ambient;
using Brarorix.Top.Common.Stats;
using Brarorix.Top.Global.Shop;
using Brarorix.Top.Global.SlotsManager;
using Brarorix.Top.Mission.Common;
using Brarorix.Top.Mission.Explosion;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using Brarorix.Top.Mission.NPC;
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
                else
                {
                    // Standing, a shot meets the capsule first: it is the part hit.
                    hittables.Add(model.AddComponent<Hittable>());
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

                // Skinned parts of one material: the body, arms and head slots.
                var slots = new List<PlayerModelHelper.ClotheObjectsInfo>();
                foreach (var slot in new[] { ClothesSlot.Body, ClothesSlot.Arms, ClothesSlot.Head })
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

        public static Dictionary<HumanBodyBones, Transform> Bones(Transform root)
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

        /// <summary>The player's melee swing: its hit half way through a 1 s clip, landing 1 to 1.5 ahead of the right hand.</summary>
        public static MeleeFightMoveInfo Swing()
        {
            return Once("FightMove/Swing", () =>
            {
                var swing = Asset<MeleeFightMoveInfo>("Swing");
                Set(swing, "hitAnimation", Blank<AnimationClip>("Swing"));
                Set(swing, "idleAnimation", Blank<AnimationClip>("SwingIdle"));
                Set(swing, "moveTimeInterval", new Brarorix.Top.Mission.Common.Utils.MinMaxPair(0.5f, 1f));
                Set(swing, "moveShift", 1.5f);
                Set(swing, "attackBone", HumanBodyBones.RightHand);
                return swing;
            });
        }

        public static AnimatorOverrideController AnimatorController(string name)
        {
            return Once("Animator/" + name, () =>
            {
                // The clips a ranged weapon's controller overrides and the item-use clip the actors play.
                var clips = new[] { Blank<AnimationClip>("WeaponReload"), Blank<AnimationClip>("ItemUse") };
                var controller = new AnimatorOverrideController(Set(Blank<RuntimeAnimatorController>(name + "Base"), "m_AnimationClips", clips)) { name = name };
                return controller;
            });
        }

        /// <summary>A ranged weapon's parts for the player: its reload clip over the actor's controller,
        /// and hand IK points held at the chest.</summary>
        public static T Aimed<T>(T weapon) where T : RangeWeaponInfo
        {
            var controller = new AnimatorOverrideController(AnimatorController("DefaultActor").runtimeAnimatorController) { name = weapon.name };
            controller["WeaponReload"] = Blank<AnimationClip>(weapon.name + "/Reload");
            Set(weapon, "animatorOverrideControllerForPlayer", controller);
            var points = Prefab("IKPoints", typeof(WeaponIKPoints)).GetComponent<WeaponIKPoints>();
            points.WeaponPivot = Object("Pivot", points.transform).transform;
            points.RightHandPoint = Object("RightHand", points.WeaponPivot).transform;
            points.RightElbowPoint = Object("RightElbow", points.WeaponPivot).transform;
            points.LeftHandPoint = Object("LeftHand", points.WeaponPivot).transform;
            var curve = AnimationCurve.Linear(0f, 1f, 0.2f, 0f);
            return Set(weapon, "weaponIKSettings", new WeaponIKSettings
            {
                IKParent = HumanBodyBones.Chest, RotationLimiter = new RotateLimiter(), IKPointsPrefab = points,
                ReloadLeftHandIKWeightCurve = curve, ScatterIKWeightCurve = curve
            });
        }

        /// <summary>A ranged weapon of the shop's kind: fields by name, a muzzle-tagged model, the player's parts.</summary>
        private static T Ranged<T>(string name, ShopCategory category, WeaponSlot slot, string ammo, params (string Field, object Value)[] fields) where T : RangeWeaponInfo
        {
            var weapon = Asset<T>(name);
            foreach (var (field, value) in new (string, object)[]
            {
                ("weaponName", name), ("weaponType", WeaponType.Range), ("weaponSlot", slot), ("damage", 10f), ("damageType", DamageType.Bullet),
                ("damageStat", StatTypes.PistolDamage), ("gameplayModelPrefab", WeaponModel(name)), ("ammoType", ammo), ("maxAmmo", 120),
                ("fireRateStat", StatTypes.PistolFireRate), ("reloadSpeedStat", StatTypes.PistolReloadSpeed), ("cartridgeClipSizeStat", StatTypes.PistolClip),
                ("maxAmmoStat", StatTypes.PistolMaxAmmo),
                ("cartridgeClipSize", 12), ("fireRate", 4f), ("reloadSpeed", 1f), ("maxRange", 50f), ("bulletsCount", 1), ("shopCategory", category),
                ("titleKey", name), ("descriptionKey", name + "/Description"), ("icon", Blank<Sprite>(name)), ("currencyName", "Currency/Money")
            })
            {
                Set(weapon, field, value);
            }
            foreach (var (field, value) in fields)
            {
                Set(weapon, field, value);
            }
            return Aimed(weapon);
        }

        /// <summary>The hand grenade: thrown one a second from a clip of one, exploding where it lands.</summary>
        public static ProjectileWeaponInfo Grenade()
        {
            return Ranged<ProjectileWeaponInfo>("Weapon/Grenade", ShopCategory.Launcher, WeaponSlot.Launcher, "Ammo/Grenade", ("weaponType", WeaponType.Projectile),
                ("damage", 20f), ("damageType", DamageType.Fire), ("cartridgeClipSize", 1), ("fireRate", 1f), ("maxRange", 30f), ("currencyPrice", 100),
                ("projectilePrefab", Projectile<Grenade>("Grenade", ExplosionType.Grenade)));
        }

        /// <summary>The pistol a quest hands out, with endless ammo while held.</summary>
        public static RangeWeaponInfo QuestWeapon()
        {
            return Ranged<RangeWeaponInfo>("Weapon/QuestPistol", ShopCategory.QuestWeapon, WeaponSlot.Pistol, "Ammo/9mm");
        }

        /// <summary>The vehicles' gun: rockets, two a second, from the vehicle's muzzles.</summary>
        public static ProjectileWeaponInfo VehicleWeapon()
        {
            return Ranged<ProjectileWeaponInfo>("Weapon/VehicleGun", ShopCategory.VehicleWeapon, WeaponSlot.Launcher, "Ammo/Rocket", ("weaponType", WeaponType.Projectile),
                ("damage", 50f), ("damageType", DamageType.Fire), ("fireRate", 2f), ("maxRange", 100f), ("projectilePrefab", Projectile<Rocket>("Rocket", ExplosionType.Car)));
        }

        /// <summary>A projectile: a small ball body (a rocket flies straight, no gravity) exploding as the type.</summary>
        private static T Projectile<T>(string name, ExplosionType type) where T : Projectile
        {
            var projectile = Prefab(name, typeof(Rigidbody), typeof(SphereCollider), typeof(T)).GetComponent<T>();
            projectile.GetComponent<SphereCollider>().radius = 0.1f;
            projectile.GetComponent<Rigidbody>().useGravity = typeof(T) != typeof(Rocket);
            Set(projectile, "controlledRigidbody", projectile.GetComponent<Rigidbody>());
            return Set(projectile, "type", type);
        }

        public static PhysicMaterial Friction(string name)
        {
            return Once("PhysicMaterial/" + name, () => Blank<PhysicMaterial>(name));
        }

        /// <summary>The pickups: money and ammo that spawners and drops name, the notebook a quest asks for, a model each with its pivot.</summary>
        public static PickupDatabase Pickups()
        {
            return Once("Pickups", () =>
            {
                var database = Asset<PickupDatabase>("PickupDatabase");
                Set(database, "entities", new List<PickupInfo>
                {
                    Pickup<CurrencyPickup>("Pickup/Money", ("currencyName", "Currency/Money")),
                    Pickup<AmmoPickup>("Pickup/Ammo9mm", ("ammoName", "Ammo/9mm")),
                    Pickup<QuestPickup>("Pickup/Quest/Notebook", ("titleKey", "Pickup/Quest/Notebook"))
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

        /// <summary>A walker: an animator and the obstacle sensor the pedestrian manager places ahead of it.</summary>
        public static DummyNPCPresenter DummyNPCPresenter()
        {
            return Once("Presenter/DummyNPCPresenter", () =>
            {
                var presenter = MissionScene.Own<DummyNPCPresenter>(Prefab("DummyNPCPresenter", typeof(Animator)));
                return Set(presenter, "sensorForward", Object("SensorForward", presenter.transform).transform);
            });
        }

        /// <summary>A smart NPC: a body (its model brings the capsule) and three sensors (front, left, right) reporting to it.</summary>
        public static SmartNPCPresenter SmartNPCPresenter()
        {
            return Once("Presenter/SmartNPCPresenter", () =>
            {
                var presenter = MissionScene.Own<SmartNPCPresenter>(Prefab("SmartNPCPresenter", typeof(Rigidbody), typeof(Animator)));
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
            return Presenter<RagdollNPCPresenter>("RagdollNPCPresenter", typeof(Animator));
        }

        public static TransportNPCPresenter TransportNPCPresenter()
        {
            return Presenter<TransportNPCPresenter>("TransportNPCPresenter", typeof(Animator), typeof(CapsuleCollider));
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

    }
}
