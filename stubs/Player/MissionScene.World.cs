// Stand-in of the engine's player: the mission scenes' world (see MissionScene.cs).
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
        /// <summary>Quests, ambient sound, pseudo-dynamic props, batching and mesh combining (the FPS metric sits with the HUD).</summary>
        private static void BuildWorld()
        {
            var quests = Manager<QuestManager>();
            QuestData.Build(quests, quests.gameObject.scene.name);
            Manager<AmbientManager>();
            Manager<PDOManager>();
            Manager<SemiStaticBatchingManager>();
            Manager<SkinnedMeshCombiner>();
        }
    }
}
