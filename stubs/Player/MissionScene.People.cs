// Stand-in of the engine's player: the mission scenes' people (see MissionScene.cs).
using System.Linq;
using System;
using Brarorix.Top.Mission.Battlefield;
using Brarorix.Top.Mission.DangerArea;
using Brarorix.Top.Mission.District;
using Brarorix.Top.Mission.Fraction;
using Brarorix.Top.Mission.NPC.NPCShoot;
using Brarorix.Top.Mission.NPC;
using Brarorix.Top.Mission.Pedestrian;
using Brarorix.Top.Mission.Police;
using Brarorix.Top.Mission.RoadSystem;
using Brarorix.Top.Mission;
using UnityEngine.AI;
using UnityEngine;
using static Player.SceneParts;

namespace Player
{
    public static partial class MissionScene
    {
        /// <summary>Pedestrians, smart NPCs and their shots, police, fractions, battlefields, danger
        /// areas, districts and roads.</summary>
        private static void BuildPeople()
        {
            var mask = Solid;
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
