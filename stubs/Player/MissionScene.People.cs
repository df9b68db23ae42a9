// Stand-in of the engine's player: the mission scenes' people (see MissionScene.cs).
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
    public static partial class MissionScene
    {
        /// <summary>Pedestrians, smart NPCs and their shots, police, fractions, battlefields, danger
        /// areas, districts and roads.</summary>
        private static void BuildPeople()
        {
            var mask = (LayerMask)LayerMask.GetMask("Default");
            var pedestrians = Manager<PedestrianManager>();
            Set(pedestrians, "spawnNPCRange", new RangedFloat(30f, 150f));
            Set(pedestrians, "minDistanceBetweenNPCSpawn", 15f);
            Set(pedestrians, "checkSpawnCollisionRadius", 0.2f);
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
            Set(npcs, "behaviours", PeopleData.Behaviours().Select(b => Nested<NPCManager>("NPCBehaviour", ("Type", b.Type), ("Graph", b.Graph))).ToArray());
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
            // A hit gives a star, a kill two.
            Set(police, "criminalPoints", ((Criminal[])Enum.GetValues(typeof(Criminal)))
                .Select(crime => new PoliceManager.CriminalPoints { Criminal = crime, Points = crime >= Criminal.KillNPC ? 100 : 10 }).ToArray());
            Set(police, "starThresholds", new[] { 10, 100, 250, 500, 1000 });
            Set(police, "searchRadius", 50f);
            Set(police, "searchCheckPeriod", 1f);
            Set(police, "policeNPCPerStar", new[] { "NPC/Police1Weak" });
            Set(police, "policeCarPerStar", new[] { PeopleData.PoliceCar() });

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
    }
}
