// Stand-in of the engine's player: the mission scenes' quest lines (see MissionScene.World.cs) and the
// tutorial's scenario (Global). A line holds its quests, each quest object stands at its start with its
// tasks as children; a task that reaches a point stands on it; positions lie in the sector grid.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarorix.Top.Common.Input;
using Brarorix.Top.Common.Map;
using Brarorix.Top.Mission.Fraction;
using Brarorix.Top.Mission.NPC;
using Brarorix.Top.Mission.QuestManager;
using Brarorix.Top.Mission.QuestManager.Tasks;
using Brarorix.Top.Mission.SmartCars;
using Brarorix.Top.Mission.Tutorial;
using UnityEngine;
using UnityEngine.Playables;
using static Player.SceneParts;

namespace Player
{
    public static class QuestData
    {
        /// <summary>The car quests spawn, the gangsters they fight, the actor at their spawn and the notebook one drops.</summary>
        public const string QuestCar = VehicleData.Sedan;
        public const string Gangster = "NPC/BlackGangster1";
        public const string QuestActor = "NPC/SimpleMan1";
        public const string Notebook = "Pickup/Quest/Notebook";

        /// <summary>Where each line's first quest starts (the tutorial's quest at the player's spawn).</summary>
        public static readonly Vector3 MainStart = new Vector3(-20f, 0f, -20f), ChaseStart = new Vector3(30f, 0f, -40f),
            FightStart = new Vector3(-40f, 0f, 20f), MassacreStart = new Vector3(-60f, 0f, -60f), TimerStart = new Vector3(60f, 0f, 40f),
            StateStart = new Vector3(-60f, 0f, 60f), ActorSpawn = new Vector3(0f, 0f, -15f);

        /// <summary>Where the quest cars stand (facing north) and how far north they are driven.</summary>
        public static readonly Vector3 MainCar = MainStart + new Vector3(-10f, 0f, 5f), TutorialCar = MissionScene.PlayerStart + new Vector3(-20f, 0f, 6f),
            Drive = new Vector3(0f, 0f, 30f);

        /// <summary>The quest lines of the mission scene: the tutorial's one quest, or Mission0's five lines.</summary>
        public static void Build(Component manager, string scene)
        {
            var list = Add<QuestLinesList>("QuestLinesList", manager.transform);
            Set(manager, "questLinesList", list);
            var actor = Add<Brarorix.Top.Mission.QuestManager.QuestSupportElements.QuestActorSpawn>("QuestActorSpawn", manager.transform);
            actor.transform.position = ActorSpawn;
            actor.NPCName = QuestActor;
            Set(manager, "questActorSpawns", new[] { actor });
            if (scene == "TutorialMission")
            {
                list.QuestLines = new[] { Line(list, "Tutorial", MapIconType.QuestLine1, Tutorial()) };
                return;
            }

            list.QuestLines = new[]
            {
                Line(list, "MainLine0", MapIconType.QuestLine1, MainQuest0(), ChaseQuest()),
                Line(list, "IncidentalLine0", MapIconType.StartQuestPoint, Quest("IncidentalLine0/Quest0", FightStart, 0, 50,
                    Spawn(FightStart + new Vector3(0f, 0f, 10f), FightStart + new Vector3(-3f, 0f, 10f)), Task<KillQuestNPCTask>(),
                    Spawn(FightStart + new Vector3(0f, 0f, 15f)), Task<CollectItemFromCustomNPCTask>(("pickupName", Notebook)),
                    Task<SpawnCustomPrefabTask>(("spawnedPrefab", Prefab("QuestCrate")), ("spawnPosition", Point(FightStart + new Vector3(0f, 0f, 5f)))),
                    Task<RemoveCustomPrefabTask>(), Task<ReleaseAllSpawnedNPCTask>())),
                Line(list, "Repeatable", MapIconType.StartQuestPoint, Repeatable(Quest("Repeatable/ParkMassacre", MassacreStart, 5, 20,
                    Task<KillNPCFactionTask>(("npcFraction", FractionType.Gangster), ("targetKillCount", 1)),
                    Task<CollectItemFromNPCFactionTask>(("pickupName", Notebook), ("npcFraction", FractionType.Gangster))))),
                Line(list, "IncidentalLine1", MapIconType.StartQuestPoint, Fails(Quest("IncidentalLine1/Quest0", TimerStart, 0, 50,
                    Task<StartQuestTimerTask>(("questTimeLimit", 10f)), Task<EmptyWaitTask>(("waitTime", 2f)), Task<StopQuestTimerTask>(),
                    Task<StartQuestTimerTask>(("questTimeLimit", 5f)), Reach<MoveToTask>(TimerStart + new Vector3(40f, 0f, 0f), 2f)),
                    QuestFailCondition.QuestTimeOver)),
                Line(list, "IncidentalLine2", MapIconType.StartQuestPoint, Quest("IncidentalLine2/Quest0", StateStart, 0, 50,
                    Task<AddQuestWeaponTask>(("questWeaponName", "Weapon/QuestPistol")), Task<SetPlayerFreezeHPTask>(("isFreeze", true)),
                    Task<ClearCriminalTask>(), Timeline(1f), Task<SetPlayerFreezeHPTask>(("isFreeze", false)), Task<RemoveQuestWeaponTask>()))
            };
        }

        /// <summary>Walk to a point, be taken to the car, get in, drive it to a point, get out there, get in again.</summary>
        private static Quest MainQuest0()
        {
            return Fails(Quest("MainLine0/Quest0", MainStart, 10, 100, Reach<MoveToTask>(MainStart + new Vector3(0f, 0f, -6f), 2f),
                Task<TeleportPlayerToPositionTask>(("teleportPosition", Point(MainStart + new Vector3(-10f, 0f, 0f)))),
                Task<SpawnQwestCarTask>(("vehicleName", QuestCar), ("carBehaviourType", SmartCarManager.CarBehaviourType.CowardCar), ("spawnPosition", Point(MainCar))),
                Task<GetIntoSpawnedCarTask>(), Reach<DriveToPointTask>(MainCar + Drive, 3f),
                Reach<GetOutToPointTask>(MainCar + Drive, 15f), Task<GetIntoCarTask>(("carName", QuestCar)), Task<ReleaseSpawnedCarTask>()),
                QuestFailCondition.PlayerDeath, QuestFailCondition.QuestVehicleIsDestroyed);
        }

        /// <summary>Chase a crewed car along its way, then get away from another, spawned beside the way's first
        /// waypoint, within reach of the player near its end.</summary>
        public static readonly Vector3[] ChaseWay = { ChaseStart + new Vector3(0f, 0f, 20f), ChaseStart + new Vector3(0f, 0f, 40f) };

        private static Quest ChaseQuest()
        {
            return Quest("MainLine0/Quest1", ChaseStart, 10, 100,
                Task<ChaseCarTask>(("vehicleName", QuestCar), ("npcNames", new[] { Gangster }), ("spawnPosition", Point(ChaseStart + new Vector3(0f, 0f, 8f))),
                    ("wayPoints", ChaseWay.Select(Point).ToArray())),
                Task<AvoidingChaseCarTask>(("vehicleName", QuestCar), ("npcNames", new[] { Gangster }), ("spawnPosition", Point(ChaseStart + new Vector3(10f, 0f, 20f))),
                    ("avoidDistance", 30f)));
        }

        /// <summary>The tutorial's quest at the spawn: walk, get in the car, drive, get out, then the game.</summary>
        private static Quest Tutorial()
        {
            return Quest("Tutorial/TutorialQuest", MissionScene.PlayerStart, 0, 0, Reach<MoveToTask>(MissionScene.PlayerStart + new Vector3(0f, 0f, 6f), 2f),
                Task<SpawnQwestCarTask>(("vehicleName", QuestCar), ("carBehaviourType", SmartCarManager.CarBehaviourType.CowardCar), ("spawnPosition", Point(TutorialCar))),
                Task<GetIntoSpawnedCarTask>(), Task<TutorialManagerReleaseTask>(), Reach<DriveToPointTask>(TutorialCar + Drive, 3f),
                Reach<GetOutToPointTask>(TutorialCar + Drive, 15f),
                Task<RunGameModeTask>(("modeType", "GlobalGame")));
        }

        /// <summary>The tutorial's scenario in TutorialMission: move, get in the car (released by its quest), get out.</summary>
        public static TutorialScenario[] TutorialScenarios()
        {
            TutorialScenarioElement Element(string key, TutorialPointerType pointer, bool waitRelease)
            {
                return new TutorialScenarioElement { UIElementKey = key, PointerType = pointer, DescriptionKey = key + "/Description", WaitSidedRelease = waitRelease, AnalyticsKey = key };
            }
            return new[]
            {
                new TutorialScenario
                {
                    ScenarioScene = "TutorialMission", CanSkipped = true, IsGameTutorial = true, ScenarioElements = new[]
                    {
                        Element("Tutorial/Movement", TutorialPointerType.ForMove, false), Element("Tutorial/GetInCar", TutorialPointerType.ForDriving, true),
                        Element("Tutorial/GetOutFromCar", TutorialPointerType.ForDriving, false)
                    }
                }
            };
        }

        /// <summary>The tutorial mission's HUD agents: the movement stick on foot, the interact button (into a car),
        /// the car's exit button.</summary>
        public static void TutorialAgents(Component defaultView, Component carView)
        {
            if (defaultView.gameObject.scene.name != "TutorialMission")
            {
                return;
            }
            var stick = Object("MoveStick", defaultView.transform, typeof(RectTransform)).AddComponent<InputTutorialAgent>();
            stick.transform.localPosition = new Vector3(-300f, -200f, 0f);
            Set(Set(stick, "agentKey", "Tutorial/Movement"), "trackedInputs", new[] { InputType.HorizontalMove });
            var interact = ((Component)Get(defaultView, "interactButton")).gameObject;
            (interact.GetComponent<RectTransform>() ?? interact.AddComponent<RectTransform>()).gameObject.AddComponent<ClickTutorialAgent>();
            Set(interact.GetComponent<ClickTutorialAgent>(), "agentKey", "Tutorial/GetInCar");
            var exit = Object("ExitButton", carView.transform, typeof(RectTransform), typeof(UnityEngine.UI.Image), typeof(UnityEngine.UI.Button));
            Set(exit.AddComponent<ClickTutorialAgent>(), "agentKey", "Tutorial/GetOutFromCar");
        }

        private static QuestLine Line(QuestLinesList list, string name, MapIconType icon, params Quest[] quests)
        {
            var line = Add<QuestLine>(name, list.transform);
            foreach (var quest in quests)
            {
                quest.transform.SetParent(line.transform, true);
            }
            Set(line, "quests", quests);
            return Set(line, "mapIcon", icon);
        }

        /// <summary>A quest at its start, its tasks as children in order; a task placed nowhere stands on the start.</summary>
        private static Quest Quest(string id, Vector3 start, int exp, int money, params Func<Transform, AbstractTask>[] tasks)
        {
            var quest = Add<Quest>(id, null);
            quest.transform.position = start;
            Set(quest, "questId", id);
            Set(quest, "analyticId", id);
            Set(quest, "titleKey", id + "/Title");
            Set(quest, "descritionKey", id + "/Description");
            Set(quest, "tasks", tasks.Select(task => task(quest.transform)).ToArray());
            Set(quest, "rewards", money > 0 ? new List<QuestReward> { new QuestReward { RewardName = "Currency/Money", Count = money } } : new List<QuestReward>());
            return Set(quest, "rewardExp", exp);
        }

        private static Quest Fails(Quest quest, params QuestFailCondition[] conditions)
        {
            return Set(quest, "failConditions", conditions);
        }

        private static Quest Repeatable(Quest quest)
        {
            return Set(quest, "isRepeatable", true);
        }

        private static Func<Transform, AbstractTask> Task<T>(params (string Field, object Value)[] fields) where T : AbstractTask
        {
            return quest =>
            {
                var task = Add<T>(typeof(T).Name, quest);
                foreach (var (field, value) in fields)
                {
                    Set(task, field, value is Func<Transform, Transform> point ? point(task.transform)
                        : value is Func<Transform, Transform>[] points ? points.Select(p => p(task.transform)).ToArray() : value);
                }
                return task;
            };
        }

        /// <summary>A task that reaches the point it stands on within the radius (a marker shows it).</summary>
        private static Func<Transform, AbstractTask> Reach<T>(Vector3 point, float radius) where T : AbstractTask
        {
            return quest =>
            {
                var task = Task<T>(("radiusPointDetect", radius))(quest);
                task.transform.position = point;
                return task;
            };
        }

        /// <summary>A place under the task: where it spawns, teleports or drives to.</summary>
        private static Func<Transform, Transform> Point(Vector3 position)
        {
            return task =>
            {
                var place = new GameObject("Place").transform;
                place.SetParent(task, false);
                place.position = position;
                return place;
            };
        }

        /// <summary>Gangsters spawned at the places, each chasing the player.</summary>
        private static Func<Transform, AbstractTask> Spawn(params Vector3[] places)
        {
            return quest =>
            {
                var task = Task<SpawnQuestNPCTask>()(quest);
                var entry = typeof(SpawnQuestNPCTask).Assembly.GetType("Brarorix.Top.Mission.QuestManager.Tasks.QwestNPCSpawn");
                Set(task, "spawnsNPC", TypedList(entry, places.Select(place => Entry(entry, ("NPCName", Gangster),
                    ("SpawnPosition", Point(place)(task.transform)), ("BehaviourType", NPCBehaviourType.ChaseAndAttackPlayer)))));
                return task;
            };
        }

        /// <summary>A cutscene of the length that pauses the game.</summary>
        private static Func<Transform, AbstractTask> Timeline(float seconds)
        {
            return quest =>
            {
                var task = Task<TimelineTask>(("needPause", true))(quest);
                var director = Add<PlayableDirector>("Cutscene", task.transform);
                director.duration = seconds;
                director.gameObject.SetActive(false);
                return Set(task, "playableDirector", director);
            };
        }
    }
}
