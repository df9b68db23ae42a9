// Stand-in of the engine's player: the people's data assets, built in code once, in the plainest
// form (art is blank): the NPCs with their models, the NPC weapons, the pedestrians' animation
// sets, the location's districts (who walks in each sector), the police's per-star requests and
// the NPC behaviour graphs.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarorix.Top.Common.Database;
using Brarorix.Top.Common.Weapon;
using Brarorix.Top.Mission.Common;
using Brarorix.Top.Mission.Common.Utils;
using Brarorix.Top.Mission.District;
using Brarorix.Top.Mission.Explosion;
using Brarorix.Top.Mission.Fraction;
using Brarorix.Top.Mission.NPC;
using Brarorix.Top.Mission.NPC.NPCBehaviour;
using Brarorix.Top.Mission.NPC.NPCBehaviour.Actions;
using Brarorix.Top.Mission.NPC.NPCBehaviour.Decisions;
using Brarorix.Top.Mission.Pedestrian;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.PlayerShoot;
using Brarorix.Top.Mission.TrafficManager;
using Brarorix.Top.Mission.UniversalDialing.CollisionEnter;
using Brarorix.Top.Mission.UniversalDialing.HitReceiver;
using UnityEngine;
using static Player.SceneParts;

namespace Player
{
    public static class PeopleData
    {
        /// <summary>The location whose districts are listed.</summary>
        public const string Location = "SkyscraperCity";

        /// <summary>The catalogues Global's DatabaseManager lists for the people.</summary>
        public static IEnumerable<ScriptableObject> Databases()
        {
            return new ScriptableObject[] { NPCs(), NPCWeapons(), AnimationSets(), Districts() };
        }

        /// <summary>A civilian who runs away, a gangster who drops money and two policemen (the stronger crews the police car), priorities 1, 5, 3.</summary>
        public static NPCDatabase NPCs()
        {
            return Once("NPCs", () => Database<NPCDatabase, NPCInfo>(
                NPC("NPC/SimpleMan1", FractionType.Civilian, NPCBehaviourType.Running, 1, "NPCWeapon/Fist"),
                NPC("NPC/BlackGangster1", FractionType.Gangster, NPCBehaviourType.ChaseAndAttackClosestEnemy, 5, "NPCWeapon/Glock",
                    ("dropList", new[] { Entry<NPCInfo.DropPickup>(("pickupName", "Pickup/Money"), ("count", 20)) })),
                NPC("NPC/Police1Weak", FractionType.Police, NPCBehaviourType.ChaseAndAttackClosestEnemy, 3, "NPCWeapon/Glock"),
                NPC("NPC/Police1Normal", FractionType.Police, NPCBehaviourType.ChaseAndAttackClosestEnemy, 3, "NPCWeapon/Glock", ("maxHealth", 150f))));
        }

        private static NPCInfo NPC(string name, FractionType fraction, NPCBehaviourType behaviour, int priority, string weapon,
            params (string Field, object Value)[] fields)
        {
            var info = Asset<NPCInfo>(name);
            Set(info, "npcName", name);
            Set(info, "modelPrefab", Model(false));
            Set(info, "ragdollPrefab", Model(true));
            Set(info, "animatorAvatar", Blank<Avatar>("NPCAvatar"));
            Set(info, "fraction", fraction);
            Set(info, "npcShootOffset", new Vector3(0f, 1.2f, 0f));
            // The walker's obstacle box: ahead of its capsule, above the ground.
            Set(info, "forwardSensorOffset", new Vector3(0f, 1.1f, 1f));
            Set(info, "sensorHalfExtends", new Vector3(0.2f, 0.5f, 0.2f));
            Set(info, "usedWeapons", new[] { new NPCInfo.NPCWeaponSettings { weaponName = weapon, RotationOffset = Quaternion.identity } });
            Set(info, "preferedBehaviour", behaviour);
            Set(info, "waitingAnimType", NPCWaitingType.LookAround);
            Set(info, "startPriority", priority);
            Set(info, "vocalizeHit", "None");
            Set(info, "vocalizeTaunt", "None");
            Set(info, "animationSetIdList", new[] { "Standard", "Phone" });
            foreach (var (field, value) in fields)
            {
                Set(info, field, value);
            }
            return info;
        }

        /// <summary>The ragdoll's bodies: a box on each of these bones.</summary>
        private static readonly HumanBodyBones[] RagdollBodies =
        {
            HumanBodyBones.Hips, HumanBodyBones.Chest, HumanBodyBones.Head, HumanBodyBones.LeftUpperLeg, HumanBodyBones.RightUpperLeg
        };

        /// <summary>An NPC's model: a capsule on its root routed to the presenter, the humanoid bones
        /// and a weapon placeholder in the right hand. The walking model is hit on its capsule; the
        /// ragdoll lies on a body per main bone, each hit on its box.</summary>
        public static GameObject Model(bool ragdoll)
        {
            return Once("NPCModel/" + ragdoll, () =>
            {
                var model = Prefab(ragdoll ? "NPCRagdoll" : "NPCModel", typeof(CapsuleCollider), typeof(CollisionEnterRouter), typeof(Animator), typeof(ModelHelper));
                var capsule = model.GetComponent<CapsuleCollider>();
                capsule.center = new Vector3(0f, 0.9f, 0f);
                capsule.height = 1.8f;
                capsule.radius = 0.3f;
                var helper = model.GetComponent<ModelHelper>();
                var bones = MissionData.Bones(model.transform);
                helper.WeaponPlaceholder = Object("WeaponPlaceholder", bones[HumanBodyBones.RightHand], typeof(WeaponPlaceholderPseudoTag)).transform;
                helper.BodyBones = bones.Select(pair => new BodyBone { BoneType = pair.Key, Transform = pair.Value }).ToList();

                var colliders = new List<Collider> { capsule };
                var bodies = new List<Rigidbody>();
                var routers = new List<CollisionEnterRouter> { model.GetComponent<CollisionEnterRouter>() };
                var hittables = new List<Hittable>();
                if (ragdoll)
                {
                    // The ragdoll lies on its bodies: its root capsule only answers queries.
                    capsule.isTrigger = true;
                    foreach (var bone in RagdollBodies)
                    {
                        var part = bones[bone].gameObject;
                        part.AddComponent<BoxCollider>().size = new Vector3(0.25f, 0.25f, 0.25f);
                        colliders.Add(part.GetComponent<BoxCollider>());
                        bodies.Add(part.AddComponent<Rigidbody>());
                        routers.Add(part.AddComponent<CollisionEnterRouter>());
                        hittables.Add(part.AddComponent<Hittable>());
                        hittables[hittables.Count - 1].BodyPart = bone == HumanBodyBones.Head ? BodyPartType.Head : BodyPartType.Body;
                    }
                }
                else
                {
                    hittables.Add(model.AddComponent<Hittable>());
                }
                helper.Colliders = colliders.ToArray();
                helper.Rigidbodies = bodies.ToArray();
                helper.CollisionEnterRouters = routers.ToArray();
                helper.Hittables = hittables.ToArray();
                return model;
            });
        }

        /// <summary>Fists, a pistol of six rounds a clip and a rocket launcher.</summary>
        public static NPCWeaponDatabase NPCWeapons()
        {
            return Once("NPCWeapons", () =>
            {
                var fist = NPCWeapon<NPCMeleeWeaponInfo>("NPCWeapon/Fist", WeaponType.Melee, 5f, DamageType.Blunt);
                var punch = Asset<MeleeFightMoveInfo>("Punch");
                Set(punch, "hitAnimation", Blank<AnimationClip>("Punch"));
                Set(punch, "idleAnimation", Blank<AnimationClip>("IdleFist"));
                Set(punch, "moveTimeInterval", new MinMaxPair(0.5f, 1f));
                Set(punch, "attackBone", HumanBodyBones.RightHand);
                Set(fist, "meleeFightMoveInfos", new[] { punch });
                var glock = Ranged(NPCWeapon<RangeNPCWeaponInfo>("NPCWeapon/Glock", WeaponType.Range, 10f, DamageType.Bullet),
                    fireRate: 2f, clip: 6, reloadSpeed: 1f, range: 50f, alarm: 10f, scatter: 1f);
                var launcher = Ranged(NPCWeapon<NPCProjectileWeaponInfo>("NPCWeapon/RocketLauncher", WeaponType.Projectile, 50f, DamageType.Fire),
                    fireRate: 0.5f, clip: 1, reloadSpeed: 0.5f, range: 100f, alarm: 20f, scatter: 0f);
                var rocket = MissionScene.Own<Rocket>(Prefab("Rocket", typeof(Rigidbody), typeof(SphereCollider)));
                rocket.GetComponent<SphereCollider>().radius = 0.1f;
                Set(rocket, "type", ExplosionType.Grenade);
                Set(launcher, "projectilePrefab", rocket);
                return Database<NPCWeaponDatabase, NPCWeaponInfo>(fist, glock, launcher);
            });
        }

        private static T NPCWeapon<T>(string name, WeaponType type, float damage, DamageType damageType) where T : NPCWeaponInfo
        {
            var weapon = Asset<T>(name);
            Set(weapon, "weaponName", name);
            Set(weapon, "weaponType", type);
            Set(weapon, "damage", damage);
            Set(weapon, "damageType", damageType);
            Set(weapon, "gameplayModelPrefab", MissionData.WeaponModel(name));
            return weapon;
        }

        private static T Ranged<T>(T weapon, float fireRate, int clip, float reloadSpeed, float range, float alarm, float scatter) where T : RangeNPCWeaponInfo
        {
            Set(weapon, "ammoType", "Ammo/9mm");
            Set(weapon, "fireRate", fireRate);
            Set(weapon, "maxAmmo", clip * 20);
            Set(weapon, "cartridgeClipSize", clip);
            Set(weapon, "reloadSpeed", reloadSpeed);
            Set(weapon, "maxRange", range);
            Set(weapon, "alarmRange", alarm);
            Set(weapon, "startScatter", scatter);
            Set(weapon, "shootSound", "None");
            Set(weapon, "rechargeSound", "None");
            Set(weapon, "tracerType", "");
            Set(weapon, "muzzleFireType", "");
            Set(weapon, "subShootVFXType", "");
            return weapon;
        }

        /// <summary>The walkers' idle and walk clips: standing and on the phone.</summary>
        public static PedestrianAnimationSetDatabase AnimationSets()
        {
            return Once("AnimationSets", () => Database<PedestrianAnimationSetDatabase, PedestrianAnimationSetInfo>(
                new[] { "Standard", "Phone" }.Select(name =>
                {
                    var set = Asset<PedestrianAnimationSetInfo>(name);
                    Set(set, "animSetName", name);
                    Set(set, "idleClip", Blank<AnimationClip>(name + "Idle"));
                    Set(set, "walkClip", Blank<AnimationClip>(name + "Walk"));
                    return set;
                }).ToArray()));
        }

        /// <summary>Gangsters walk the east of the city (the sector columns from 6 on), civilians the
        /// rest; a sedan drives everywhere.</summary>
        public static DistrictDatabase Districts()
        {
            return Once("Districts", () =>
            {
                var sedan = Asset<CarForSpawn>("SedanForSpawn");
                sedan.VehicleName = "Vehicle/Car/Sedan";
                sedan.NPCName = new[] { "NPC/SimpleMan1" };
                var sectors = Enumerable.Range(0, 100).Select(sector => new SectorSpawn
                {
                    NPCDistribution = new[] { new NPCWithChance { NpcId = sector % 10 >= 6 ? "NPC/BlackGangster1" : "NPC/SimpleMan1", Chance = 1f } },
                    CarDistribution = new[] { new CarWithChance { CarForSpawn = sedan, Chance = 1f } }
                }).ToArray();
                return Database<DistrictDatabase, LocationDistricts>(new LocationDistricts { LocationName = Location, SpawnDistributionBySector = sectors });
            });
        }

        /// <summary>The police car asked for with each star.</summary>
        public static CarForSpawn PoliceCar()
        {
            return Once("PoliceCar", () =>
            {
                var car = Asset<CarForSpawn>("PoliceCarForSpawn");
                car.VehicleName = "Vehicle/Car/Police/Police";
                car.NPCName = new[] { "NPC/Police1Normal", "NPC/Police1Normal" };
                return car;
            });
        }

        /// <summary>A graph per behaviour: Running runs away; ChaseAndAttackPlayer chases and shoots the
        /// player; the others stand still until they have a target, then chase and shoot the best one.</summary>
        public static IEnumerable<(NPCBehaviourType Type, NPCBehaviourGraph Graph)> Behaviours()
        {
            var running = Graph("Running", State("Running", Asset<RunAwayAction>("RunAway")));
            var player = Graph("ChaseAndAttackPlayer", Attack("Player"));
            var idle = State("Idle", Asset<StopMoveAction>("StopMove"));
            var attack = Attack("ClosestEnemy");
            var haveTarget = Asset<HaveTargetDecision>("HaveTarget");
            idle.Transitions = new[] { new NPCBehaviourState.Transition { Decisions = new NPCDecision[] { haveTarget }, TrueState = attack } };
            attack.Transitions = new[] { new NPCBehaviourState.Transition { Decisions = new NPCDecision[] { haveTarget }, FalseState = idle } };
            var closest = Graph("ChaseAndAttackClosestEnemy", idle);
            return ((NPCBehaviourType[])Enum.GetValues(typeof(NPCBehaviourType))).Select(type =>
                (type, type == NPCBehaviourType.Running ? running : type == NPCBehaviourType.ChaseAndAttackPlayer ? player : closest));
        }

        private static NPCBehaviourState Attack(string target)
        {
            var aim = Asset<SetShootTargetAction>("SetShootTarget" + target);
            SetEnum(aim, "targetType", target);
            var chase = Asset<ChaseAction>("Chase" + target);
            SetEnum(chase, "targetType", target);
            return State("Attack" + target, aim, chase, Asset<ShootAction>("Shoot"));
        }

        private static NPCBehaviourState State(string name, params NPCAction[] actions)
        {
            var state = Asset<NPCBehaviourState>(name);
            state.Actions = actions;
            return state;
        }

        private static NPCBehaviourGraph Graph(string name, NPCBehaviourState start)
        {
            var graph = Asset<NPCBehaviourGraph>(name);
            graph.StartState = start;
            return graph;
        }

        /// <summary>Sets a field of a private enum type by the member's name.</summary>
        private static void SetEnum(object target, string field, string member)
        {
            Set(target, field, Enum.Parse(Get(target, field).GetType(), member));
        }

        private static TDatabase Database<TDatabase, TInfo>(params TInfo[] entries) where TDatabase : Database<TInfo> where TInfo : IInfo
        {
            var database = Asset<TDatabase>(typeof(TDatabase).Name);
            Set(database, "entities", new List<TInfo>(entries));
            return database;
        }
    }
}
