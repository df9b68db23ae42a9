/*
 * Runs the quest loop of a mission scene. After injection, PostResolved builds a shared
 * QuestReferencesContainer, loads the set of finished quest ids from preferences, initializes each
 * quest line and publishes one start point for every line that offers a quest. Each frame, Update
 * refreshes the active sectors and the player position, keeps guard actors spawned and starts a
 * quest when the living player comes within range of a start point. It also ticks the timers,
 * distance checks and car arrows that the running quest switches on through the public setters.
 * Only one quest runs at a time: gameplay events from other managers reach its current task, and
 * ResetVariables releases its cars, NPCs, prefab and weapon when it starts, finishes or hits a
 * fail condition.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Brarorix.Injectro.Core;
using Brarorix.Top.Mission.Vehicle;
using Brarorix.Top.Mission.NPC;
using Brarorix.Top.Mission.Dialog;
using Brarorix.Top.Mission.SmartCars;
using Brarorix.Top.Mission.TrafficManager;
using Brarorix.Top.Global.Preference;
using Brarorix.Top.Mission.Player;
using Brarorix.Top.Mission.Inventory;
using Brarorix.Top.Common.Database;
using Brarorix.Top.Mission.Police;
using Brarorix.Top.Mission.Player.ExpManager;
using Brarorix.Top.Mission.CommonGameUI;
using Brarorix.Top.Mission.Fraction;
using Brarorix.Top.Global.Analytics;
using Brarorix.Top.Global.Map;
using Brarorix.Top.Global.Localization;
using Brarorix.Top.Mission.TargetMark;
using Brarorix.Top.Mission.RuntimeID;
using Brarorix.Top.Common.SectorManager;
using Brarorix.Top.Common.Map;
using Brarorix.Top.Common.Pool;
using Brarorix.Top.Global.Storage;
using Brarorix.Top.Global.TimeTracking;
using Brarorix.Top.Global.Ads;
using Brarorix.Top.Global.Sound;
using Brarorix.Top.Common.Item;
using Brarorix.Top.Mission.RewardUI;
using Brarorix.Top.Global.GameMode;
using Brarorix.Concept.Global.Tutorial;
using Brarorix.Top.Global.SlotsManager;
using Brarorix.Top.Common.Items;
using Brarorix.Top.Mission.Pickups;
using Brarorix.Top.Common.Clothes;
using Brarorix.Top.Common.PanelManager;
using Brarorix.Top.Global.TimeScale;
using Brarorix.Top.Mission.Pedestrian;
using Brarorix.Top.Common.Weapon;
using Brarorix.Top.Mission.QuestManager.QuestSupportElements;

namespace Brarorix.Top.Mission.QuestManager
{
    /// <summary>
    /// PostResolved, and the start-point setup it triggers, calls into the managers named in
    /// PostResolveDependency: preferences, map UI and, through GenerateQuestDataForMap,
    /// localization. The rest it passes into QuestReferencesContainer.
    /// </summary>
    [Singleton]
    [PostResolveDependency(typeof(IPreferenceManager), typeof(IPoolManager), typeof(IMapUIController), typeof(ILocalizationManager),
      typeof(IPickupManager), typeof(IPlayerManager))]
    public class QuestManager : MonoBehaviour, IQuestManager, IBean, IPostResolved
    {
        /// <summary>
        /// PostResolved copies this asset's QuestLines into questLines once; the asset itself is
        /// not read again.
        /// </summary>
        [SerializeField]
        private QuestLinesList questLinesList;
        /// <summary>
        /// Greatest distance in world units between the player and a start point at which the quest
        /// starts. The test is &lt;=, so with 2.0 a player 1.5 or exactly 2.0 units away triggers
        /// it and one 2.5 units away does not.
        /// </summary>
        [SerializeField]
        private float activateQwestDistance = 2.0f;
        /// <summary>
        /// Index into this array is what GetQuestActorPosition, GetQuestActorRotation and
        /// IsQuestActorAllRight take. Each entry is also a key of idActorBySpawn.
        /// </summary>
        [SerializeField]
        private QuestActorSpawn[] questActorSpawns = new QuestActorSpawn[0];
        /// <summary>
        /// Shown above the quest car's position only while needHighlightPlayerCar is set and
        /// smartCarManager can report that position.
        /// </summary>
        [SerializeField]
        private GameObject greenArrow;
        /// <summary>
        /// Shown above the enemy quest car only while needHighlightEnemyCar is set and the car's
        /// position is found.
        /// </summary>
        [SerializeField]
        private GameObject redArrow;

        //References
        [Inject]
        private IPreferenceManager preferenceManager;
        [Inject]
        private IPlayerManager playerManager;
        [Inject]
        private ISectorManager sectorManager;
        [Inject]
        private IPoolManager poolManager;
        [Inject]
        private ILocalizationManager localizationManager;
        [Inject]
        private IMapManager mapManager;
        [Inject]
        private IRuntimeGeneratorID generatorID;
        [Inject]
        private IMapUIController mapUiController;
        [Inject]
        private ITargetMarkManager targetMarkManager;
        [Inject]
        private IPickupManager pickupManager;
        [Inject]
        private INPCManager npcManager;
        [Inject]
        private IDialogView dialogView;
        [Inject]
        private ISmartCarManager smartCarManager;
        [Inject]
        private ITrafficManager trafficManager;
        /// <summary>
        /// Holds every injected vehicle manager. CheckDistanceEnemyCar asks each of them for the
        /// enemy car's distance because the ID alone does not say which manager holds it.
        /// </summary>
        [Inject]
        private IVehicleManager[] vehicleManagers;
        [Inject]
        private IInventoryManager inventoryManager;
        [Inject]
        private IDatabaseManager databaseManager;
        [Inject]
        private IPoliceManager policeManager;
        [Inject]
        private IExpManager expManager;
        [Inject]
        private ICommonGameUIController commonGameUIController;
        [Inject]
        private IRewardUIController rewardUIController;
        [Inject]
        private IStorageManager storageManager;
        [Inject]
        private ITimedAnalyticManager timedAnalyticsManager;
        [Inject]
        private IAdsManager adsManager;
        [Inject]
        private ISoundManager soundManager;
        [Inject]
        private IGameModeManager gameModeManager;
        [Inject]
        private ITutorialManager tutorialManager;
        [Inject]
        private ISlotsManager slotsManager;
        [Inject]
        private IPanelManager panelManager;
        [Inject]
        private ITimeScaleManager timeScaleManager;
        [Inject]
        private IPedestrianManager pedestrianManager;

        /// <summary>
        /// Fields
        /// </summary>
        private List<int> activeSectors = new List<int>();

        /// <summary>
        /// Created in PostResolved and handed to each quest line through InitQuestLine and to
        /// quests through MakeGlobalReference. It is null until PostResolved runs.
        /// </summary>
        private QuestReferencesContainer questReferencesContainer;

        /// <summary>
        /// Order of this list sets the order in which start points and map entries are built.
        /// </summary>
        private List<QuestLine> questLines = new List<QuestLine>();

        /// <summary>
        /// Resolves the position returned by EnoughCloseToActivate back to its quest. Entries are
        /// added with Dictionary.Add, so two lines publishing exactly the same Vector3 throw
        /// ArgumentException in ActivateQuestsStartPoints.
        /// </summary>
        private Dictionary<Vector3, Quest> questByActivationPointPosition = new Dictionary<Vector3, Quest>();
        /// <summary>
        /// Holds one map entry per published start point. It is emptied when a quest starts, so the
        /// map lists no quest starts while one runs.
        /// </summary>
        private List<MapQuest> mapPoints = new List<MapQuest>();

        /// <summary>
        /// The single running quest, or null when idle; the event forwarders and per-frame checks
        /// do nothing while it is null.
        /// </summary>
        private Quest currentQuest;

        /// <summary>
        /// Start positions grouped by sectorManager.GetSector, so TryToActivateQuest measures only
        /// the points lying in currently active sectors.
        /// </summary>
        private Dictionary<int, List<Vector3>> activationPointCordBySectors = new Dictionary<int, List<Vector3>>();

        /// <summary>
        /// Ids of quests completed at least once, persisted under the "FinishedQuests" key and
        /// loaded with an empty set as default.
        /// </summary>
        private HashSet<string> finishedQuests;

        /// <summary>
        /// Last actor id spawned for each spawn point, with -1 while none has been spawned.
        /// </summary>
        private Dictionary<QuestActorSpawn, int> idActorBySpawn = new Dictionary<QuestActorSpawn, int>();

        /// <summary>
        /// A value of -1 means no car; the release methods set the ID back to -1 after letting the
        /// car go.
        /// </summary>
        private int spawnedQwestCarID = -1;
        private int spawnedEnemyQwestCarID = -1;

        /// <summary>
        /// NPCs in this list were pinned against removal in inactive sectors by SpawnQuestNPC until
        /// they are released.
        /// </summary>
        private List<int> spawnedQuestNPCIDs = new List<int>();

        /// <summary>
        /// Set by the running quest and returned as the same list reference by GetQuestWayPoints;
        /// ResetVariables leaves it untouched.
        /// </summary>
        private List<Vector3> questWayPoints;
        private GameObject spawnedCustomPrefabInstance;

        /// <summary>
        /// Read once per Update so all checks in that frame measure from the same position.
        /// </summary>
        private Vector3 playerPosition;
        private Vector3 positionOfPointToReach;

        /// <summary>
        /// These per-frame switches are set by quest tasks through the public setters, and
        /// ResetVariables clears all six of them.
        /// </summary>
        private bool needCheckPointToReach = false;
        private bool needCheckEnemyCarDistance = false;
        private bool needCheckQuestTimer = false;
        private bool needCheckWaitingTime = false;
        private bool needHighlightPlayerCar = false;
        private bool needHighlightEnemyCar = false;

        /// <summary>
        /// Remaining seconds of the quest time limit and of the current wait, both counted down
        /// with Time.deltaTime.
        /// </summary>
        private float questTimer;
        private float waitTimer;

        /// <summary>
        /// World units: an actor is spawned only when the player is farther than this from its
        /// spawn point.
        /// </summary>
        private const float SpawnActorDistanceThreshold = 20f;
        /// <summary>
        /// Added to the reach point so the target mark sits one unit above it.
        /// </summary>
        private static readonly Vector3 defaultTargetShift = Vector3.up;

        /// <summary>
        /// Order matters here. The container must exist before InitQuestLine and before
        /// ActivateQuestsStartPoints, which passes it to each available quest. finishedQuests must
        /// be loaded before any quest can be finished.
        /// </summary>
        public void PostResolved()
        {
            questReferencesContainer = new QuestReferencesContainer(playerManager, poolManager, pickupManager, this, npcManager,
                dialogView, smartCarManager, gameModeManager, tutorialManager, panelManager, timeScaleManager, preferenceManager);

            mapUiController.SetQuestManager(this);

            finishedQuests = preferenceManager.LoadValue<HashSet<string>>("FinishedQuests", new HashSet<string>());

            questLines.AddRange(questLinesList.QuestLines);

            for (int i = 0; i < questLines.Count; i++)
            {
                questLines[i].InitQuestLine(questReferencesContainer);
            }
            // Each spawn starts at -1 so the first eligible Update spawns its actor; the same
            // QuestActorSpawn listed twice makes Dictionary.Add throw.
            for (int i = 0; i < questActorSpawns.Length; i++)
            {
                idActorBySpawn.Add(questActorSpawns[i], -1);
            }

            // Runs only after every line has been initialized, since ActivateQuestStartPoints is
            // asked of each line.
            ActivateQuestsStartPoints();
        }

        /// <summary>
        /// Ends the running quest. On success it records the id, sends analytics, clears quest
        /// state, grants rewards and may show an interstitial. On failure it clears quest state,
        /// shows a message and plays a sound.
        /// </summary>
        public void FinishQuest(Quest quest, bool isCompleted)
        {
            // Also throws when nothing is running and a non-null quest is passed, since
            // currentQuest is then null.
            if (currentQuest != quest)
            {
                throw new Exception("Another quest is actual");
            }
            if (isCompleted)
            {
                // HashSet.Add returns false for an id already present. That is an error only for a
                // non-repeatable quest; a repeatable quest's later completion carries on, and its
                // id is kept once.
                if (!finishedQuests.Add(currentQuest.GetQuestId()) && !currentQuest.IsRepeatable)
                {
                    throw new Exception("This quest already completed");
                }
                preferenceManager.SaveValue<HashSet<string>>("FinishedQuests", finishedQuests);
                timedAnalyticsManager.SendEvent(AnalyticsEventType.QuestDone, quest.AnalyticId);
                // Spawned cars, NPCs, prefab and quest weapon are released before the reward is
                // granted, while currentQuest still points at the quest.
                ResetVariables();
                GiveReward(quest);
                soundManager.Play("Quest/Complete", 1f);
                // An interstitial is shown only if one is already loaded; nothing waits for it.
                if (adsManager.IsInterstitialReady())
                {
                    adsManager.ShowInterstitial();
                }
            }
            else
            {
                ResetVariables();
                commonGameUIController.CreateInGameMessage(localizationManager.Translate("QuestFailKey"), MessageType.Undefined);
                soundManager.Play("Quest/Fail", 1f);
            }

            // Cleared before rebuilding so TryToActivateQuest can start the next quest; the
            // rebuilt start points reflect the newly finished id through the quest lines.
            currentQuest = null;
            ActivateQuestsStartPoints();
        }

        /// <summary>
        /// Passes currentQuest itself, so the identity check in FinishQuest always passes; does
        /// nothing while idle.
        /// </summary>
        public void CompleteCurrentQuest()
        {
            if (null == currentQuest)
            {
                return;
            }
            FinishQuest(currentQuest, true);
        }

        /// <summary>
        /// Failure goes through the quest's own QuestFail rather than FinishQuest directly; does
        /// nothing while idle.
        /// </summary>
        public void FailCurrentQuest()
        {
            if (currentQuest != null)
            {
                currentQuest.QuestFail();
            }
        }

        public bool IsQuestFinished(string questId)
        {
            return finishedQuests.Contains(questId);
        }

        /// <summary>
        /// Linear search by the runtime id that generatorID assigned. It returns null for an
        /// unknown id, including any id from before the last rebuild of mapPoints.
        /// </summary>
        public IBaseMapInfo GetQuestMapInfo(int questMapId)
        {
            for (int i = 0; i < mapPoints.Count; i++)
            {
                if (mapPoints[i].Id == questMapId)
                {
                    return mapPoints[i].MapInfo;
                }
            }

            return null;
        }

        /// <summary>
        /// An unknown id does nothing. While a quest runs mapPoints is empty, so no match is found
        /// and StartQuest's running-quest exception is not reached from here.
        /// </summary>
        public void StartQuestFromMap(int questMapId)
        {
            for (int i = 0; i < mapPoints.Count; i++)
            {
                if (mapPoints[i].Id == questMapId)
                {
                    StartQuest(mapPoints[i].QuestInstance);
                    return;
                }
            }
        }

        /// <summary>
        /// This and the handlers that follow forward gameplay events to the current task of the
        /// running quest and drop them while idle.
        /// </summary>
        public void NpcKilledAction(int ownerID, int otherID, Vector3 killPos, FractionType fraction)
        {
            if (currentQuest != null)
            {
                currentQuest.CurrentTask.NpcKilledQuestAction(ownerID, otherID, killPos, fraction);
            }
        }

        public void NPCChangeHPAction(int ownerID, int otherID, Vector3 npcPos, FractionType fraction, float currentHP, float maxHP)
        {
            if (currentQuest != null)
            {
                currentQuest.CurrentTask.NPCChangeHPQuestAction(ownerID, otherID, npcPos, fraction, currentHP, maxHP);
            }
        }

        public void PickUpQuestItemAction(string pickupName, int amount)
        {
            if (currentQuest != null)
            {
                currentQuest.CurrentTask.PickUpTaskItemQuestAction(pickupName, amount);
            }
        }

        public void PlayerCarChangeHPAction(float currentHealth, float defaultHealth)
        {
            if (currentQuest != null)
            {
                currentQuest.CurrentTask.PlayerCarChangeHPQuestAction(currentHealth, defaultHealth);
            }
        }

        public void PlayerGetOutVehicleAction(Vector3 pos)
        {
            if (currentQuest != null)
            {
                currentQuest.CurrentTask.PlayerGetOutVehicleQuestAction(pos);
            }
        }

        public void PlayerGetInVehicleAction(int vehicleID, string vehicleName)
        {
            if (currentQuest != null)
            {
                currentQuest.CurrentTask.PlayerGetInVehicleQuestAction(vehicleID, vehicleName);
            }
        }

        /// <summary>
        /// The previous quest car, if any, is made removable before its ID is overwritten, so a
        /// respawn does not leave the old car pinned. The new car is spawned with
        /// SpawnSmartCarEmpty and then pinned against removal in inactive sectors.
        /// </summary>
        public void SpawnQuestCarAtPosition(string vehicleName, SmartCarManager.CarBehaviourType carBehaviourType, Transform spawnPosition)
        {
            smartCarManager.SetCarRemovableInactiveSector(spawnedQwestCarID, true);
            Vector3 pos = spawnPosition.position;
            Quaternion rot = spawnPosition.rotation;
            spawnedQwestCarID = smartCarManager.SpawnSmartCarEmpty(vehicleName, pos, rot);
            smartCarManager.SetCarRemovableInactiveSector(spawnedQwestCarID, false);
            smartCarManager.SetCarBehaviour(spawnedQwestCarID, carBehaviourType);
        }

        /// <summary>
        /// Same replace-and-pin sequence as the quest car, but spawned through SpawnSmartCar with
        /// the given NPC names.
        /// </summary>
        public void SpawnEnemyQuestCarAtPosition(string vehicleName, string[] npcNames, SmartCarManager.CarBehaviourType carBehaviourType, Transform spawnPosition)
        {
            smartCarManager.SetCarRemovableInactiveSector(spawnedEnemyQwestCarID, true);
            Vector3 pos = spawnPosition.position;
            Quaternion rot = spawnPosition.rotation;
            spawnedEnemyQwestCarID = smartCarManager.SpawnSmartCar(vehicleName, npcNames, pos, rot);
            smartCarManager.SetCarRemovableInactiveSector(spawnedEnemyQwestCarID, false);
            smartCarManager.SetCarBehaviour(spawnedEnemyQwestCarID, carBehaviourType);
        }

        public int GetIDSpawnedQuestCar()
        {
            return spawnedQwestCarID;
        }

        public void ReleaseSpawnedQuestCar()
        {
            // A car the player has taken over is owned by the player manager, so it is released
            // there. Otherwise every vehicle manager is asked, since the quest manager does not
            // track which one holds the ID.
            if (playerManager.IsCarIDPlayer(spawnedQwestCarID))
            {
                playerManager.SetCarRemovableInactiveSector(spawnedQwestCarID, true);
            }
            else
            {
                foreach (var vehicleManager in vehicleManagers)
                {
                    vehicleManager.SetCarRemovableInactiveSector(spawnedQwestCarID, true);
                }
            }
            spawnedQwestCarID = -1;
        }

        /// <summary>
        /// Works like ReleaseSpawnedQuestCar, and also switches the car to CowardCar behaviour
        /// before its ID is forgotten.
        /// </summary>
        public void ReleaseEnemyQuestCar()
        {
            if (playerManager.IsCarIDPlayer(spawnedEnemyQwestCarID))
            {
                playerManager.SetCarRemovableInactiveSector(spawnedEnemyQwestCarID, true);
            }
            else
            {
                foreach (var vehicleManager in vehicleManagers)
                {
                    vehicleManager.SetCarRemovableInactiveSector(spawnedEnemyQwestCarID, true);
                }
            }
            smartCarManager.SetCarBehaviour(spawnedEnemyQwestCarID, SmartCarManager.CarBehaviourType.CowardCar);
            spawnedEnemyQwestCarID = -1;
        }

        public int GetIDSpawnedEnemyCar()
        {
            return spawnedEnemyQwestCarID;
        }

        /// <summary>
        /// The setters from here on are how quest tasks switch Update's checks on and off and feed
        /// them values.
        /// </summary>
        public void SetCheckDistanceEnemyCar(bool value)
        {
            needCheckEnemyCarDistance = value;
        }

        public void SetCheckDistanceReachPoint(bool value)
        {
            needCheckPointToReach = value;
        }

        /// <summary>
        /// Read by CheckDistancePointReach and, while that check is on, by the target mark in
        /// Update.
        /// </summary>
        public void SetReachPoint(Vector3 position)
        {
            positionOfPointToReach = position;
        }

        public void SetQuestWayPoints(List<Vector3> points)
        {
            questWayPoints = points;
        }

        public List<Vector3> GetQuestWayPoints()
        {
            return questWayPoints;
        }

        public int GetSpawnedQuestNPCCount()
        {
            return spawnedQuestNPCIDs.Count;
        }

        /// <summary>
        /// Active sectors and player position are refreshed first because every later step reads
        /// them. A quest started by TryToActivateQuest has its flags cleared by ResetVariables, so
        /// the timers below do not tick for it until its task sets them.
        /// </summary>
        private void Update()
        {
            sectorManager.GetAllActiveSectors(ref activeSectors);

            playerPosition = playerManager.GetPlayerPosition();
            SpawnQuestActors();
            TryToActivateQuest();
            CheckQuestTimer();
            CheckWaitTimer();
            CheckDistancePointReach();
            CheckDistanceEnemyCar();
            HighlightPlayerCar();
            HighlightEnemyCar();

            for (int i = 0; i < mapPoints.Count; i++)
            {
                MapQuest mapQuest = mapPoints[i];
                // Icons are re-sent every frame under the same ids; during a quest mapPoints is
                // empty and nothing is sent.
                mapManager.SetMapIcon(mapQuest.Id, mapQuest.MapIcon, mapQuest.Position, Quaternion.identity);
            }

            if (needCheckPointToReach)
            {
                // A reach point at (10, 0, 5) puts the target mark at (10, 1, 5).
                targetMarkManager.UpdateSetTargetPoint(positionOfPointToReach + defaultTargetShift);
            }
        }

        public void ActivateSmartNPCAction(int id)
        {
            if (currentQuest != null)
            {
                currentQuest.CurrentTask.ActivateSmartNPCAction(id);
            }
        }

        public void NPCRemoveFromInactiveSector(int npcID)
        {
            if (currentQuest != null)
            {
                currentQuest.CurrentTask.NPCRemoveFromInactiveSector(npcID);
            }
        }

        /// <summary>
        /// Destroying the quest car fails the quest only if the quest lists
        /// QuestVehicleIsDestroyed. The task is still notified afterwards whenever currentQuest is
        /// non-null at that point.
        /// </summary>
        public void VehicleWasDestroy(int vehicleID)
        {
            if (vehicleID == spawnedQwestCarID)
            {
                QuestFailConditionHappens(QuestFailCondition.QuestVehicleIsDestroyed);
            }
            if (currentQuest != null)
            {
                currentQuest.CurrentTask.VehicleWasDestroy(vehicleID);
            }
        }

        public void VehicleRemoveFromInactiveSector(int vehicleID)
        {
            if (currentQuest != null)
            {
                currentQuest.CurrentTask.VehicleRemoveFromInactiveSector(vehicleID);
            }
        }

        /// <summary>
        /// Fails the quest only when it lists PlayerDeath as a fail condition.
        /// </summary>
        public void PlayerWasDie()
        {
            QuestFailConditionHappens(QuestFailCondition.PlayerDeath);
        }

        public void SetCheckQuestTimer(bool value)
        {
            needCheckQuestTimer = value;
        }

        public void SetQuestTime(float value)
        {
            questTimer = value;
        }

        /// <summary>
        /// The return value says whether the countdown is running; timeLeft carries the last value
        /// even when it is off.
        /// </summary>
        public bool GetQuestTimer(out float timeLeft)
        {
            timeLeft = questTimer;
            return needCheckQuestTimer;
        }

        /// <summary>
        /// The id is recorded so ResetVariables and ReleaseSpawnedQuestNPC can later unpin the NPC
        /// and set it to Running.
        /// </summary>
        public int SpawnQuestNPC(string npcName, Vector3 pos, Quaternion rot, NPCBehaviourType behaviour)
        {
            int id = npcManager.SpawnSmartNPC(npcName, pos, rot);
            npcManager.SetNPCBehaviour(id, behaviour);
            questReferencesContainer.npcManager.SetNPCRemovableInactiveSector(id, false);
            spawnedQuestNPCIDs.Add(id);
            return id;
        }

        public bool IsIDQuestNPC(int id)
        {
            return spawnedQuestNPCIDs.Contains(id);
        }

        /// <summary>
        /// Released NPCs switch to Running and become removable in inactive sectors again, after
        /// which the list is emptied.
        /// </summary>
        public void ReleaseSpawnedQuestNPCs()
        {
            for (int i = 0; i < spawnedQuestNPCIDs.Count; i++)
            {
                int id = spawnedQuestNPCIDs[i];
                npcManager.SetNPCBehaviour(id, NPCBehaviourType.Running);
                npcManager.SetNPCRemovableInactiveSector(id, true);
            }

            spawnedQuestNPCIDs.Clear();
        }

        /// <summary>
        /// Ids not spawned through SpawnQuestNPC are ignored.
        /// </summary>
        public void ReleaseSpawnedQuestNPC(int id)
        {
            if (spawnedQuestNPCIDs.Contains(id))
            {
                npcManager.SetNPCBehaviour(id, NPCBehaviourType.Running);
                npcManager.SetNPCRemovableInactiveSector(id, true);
                spawnedQuestNPCIDs.Remove(id);
            }
        }

        /// <summary>
        /// Does nothing when no prefab is out.
        /// </summary>
        public void RemoveSpawnedCustomPrefab()
        {
            if (spawnedCustomPrefabInstance != null)
            {
                poolManager.ReturnToPool(spawnedCustomPrefabInstance);
                spawnedCustomPrefabInstance = null;
            }
        }

        /// <summary>
        /// Only one custom prefab may exist at a time; the instance comes from the pool and goes
        /// back through RemoveSpawnedCustomPrefab.
        /// </summary>
        public void SpawnCustomPrefab(GameObject spawnedPrefab, Vector3 pos, Quaternion rot)
        {
            if (spawnedCustomPrefabInstance != null)
            {
                throw new Exception("CustomPrefab already spawn, please call RemoveSpawnedCustomPrefab() before this function");
            }

            spawnedCustomPrefabInstance = poolManager.GetFromPool(spawnedPrefab, pos, rot);
        }

        public bool TeleportPlayer(Vector3 pos, Quaternion rot)
        {
            return playerManager.TeleportPlayer(pos, rot);
        }

        public void SetCheckWaitingTimer(bool value)
        {
            needCheckWaitingTime = value;
        }

        public void SetWaitTime(float value)
        {
            waitTimer = value;
        }

        public void UnequipQuestWeapon()
        {
            inventoryManager.UnequipQuestWeapon();
        }

        public void EquipQuestWeapon(string nameWeapon)
        {
            inventoryManager.EquipQuestWeapon(nameWeapon);
        }

        public void ResetCriminal()
        {
            policeManager.ResetCriminalPoints();
        }

        public void HighlightPlayerQuestCar(bool value)
        {
            needHighlightPlayerCar = value;
        }

        public void HighlightEnemyQuestCar(bool value)
        {
            needHighlightEnemyCar = value;
        }

        /// <summary>
        /// Valid indexes run from 0 to Length - 1; with three spawns, -1 and 3 throw.
        /// </summary>
        public Vector3 GetQuestActorPosition(int index)
        {
            if (index < 0 || index > questActorSpawns.Length - 1)
            {
                throw new Exception($"Worng npc actor index: '{index}'.");
            }

            return questActorSpawns[index].SpawmPosition;
        }

        public Quaternion GetQuestActorRotation(int index)
        {
            if (index < 0 || index > questActorSpawns.Length - 1)
            {
                throw new Exception($"Worng npc actor index: '{index}'.");
            }

            return questActorSpawns[index].SpawnRotation;
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so this is true when the id is known to the pedestrian
        /// manager, or known to the NPC manager and reported all right by it. An id of -1 always
        /// gives false.
        /// </summary>
        public bool IsQuestActorAllRight(int index)
        {
            if (index < 0 || index > questActorSpawns.Length - 1)
            {
                throw new Exception($"Worng npc actor index: '{index}'.");
            }
            QuestActorSpawn spawn = questActorSpawns[index];
            int id = idActorBySpawn[spawn];
            return id != -1 && (pedestrianManager.IsContainsID(id) || npcManager.IsContainsID(id) && npcManager.IsNPCAllRight(id));
        }

        /// <summary>
        /// An actor is missing when its id is -1 or neither manager knows it. It is respawned only
        /// if the spawn point lies in an active sector and the player is more than 20 units away: a
        /// player 15 units away waits, one 25 units away triggers the spawn.
        /// </summary>
        private void SpawnQuestActors()
        {
            for (int i = 0; i < questActorSpawns.Length; i++)
            {
                QuestActorSpawn spawn = questActorSpawns[i];
                Vector3 spawnPoint = spawn.SpawmPosition;
                Quaternion spawnRot = spawn.SpawnRotation;
                bool isInActiveSector = sectorManager.IsInActiveSector(spawnPoint);
                int id = idActorBySpawn[spawn];
                if (id == -1 || !(pedestrianManager.IsContainsID(id) || npcManager.IsContainsID(id)))
                {
                    if (isInActiveSector && Vector3.Distance(playerPosition, spawnPoint) > SpawnActorDistanceThreshold)
                    {
                        idActorBySpawn[spawn] = pedestrianManager.SpawnGuardNPCOnPoint(spawn.NPCName, spawnPoint, spawnRot);
                    }
                }
            }
        }

        /// <summary>
        /// Ignored while idle or when the running quest does not list this condition.
        /// </summary>
        private void QuestFailConditionHappens(QuestFailCondition condition)
        {
            if (currentQuest == null)
            {
                return;
            }

            if (currentQuest.IsItFailCondition(condition))
            {
                currentQuest.QuestFail();
                // Resets after QuestFail, so cars, NPCs and the quest weapon are released even on
                // the failure path, whether or not the quest reports back through FinishQuest.
                ResetVariables();
            }
        }

        /// <summary>
        /// At most one quest starts per frame: the first sector in activeSectors order that has a
        /// point in range wins.
        /// </summary>
        private void TryToActivateQuest()
        {
            if (currentQuest != null)
            {
                return;
            }

            for (int i = 0; i < activeSectors.Count; i++)
            {
                Vector3 position;
                if (EnoughCloseToActivate(activeSectors[i], out position))
                {
                    StartQuest(questByActivationPointPosition[position]);
                    return;
                }
            }
        }

        /// <summary>
        /// Returns the first point of the sector within activateQwestDistance, and only while the
        /// player is alive. On false, position is Vector3.zero and is not used; a sector with no
        /// points returns false.
        /// </summary>
        private bool EnoughCloseToActivate(int sectorNumber, out Vector3 position)
        {
            List<Vector3> activationPoints;
            if (activationPointCordBySectors.TryGetValue(sectorNumber, out activationPoints))
            {
                for (int i = 0; i < activationPoints.Count; i++)
                {
                    bool isEnough = Vector3.Distance(playerPosition, activationPoints[i]) <= activateQwestDistance;
                    bool isPlayerAlive = playerManager.IsAlive();
                    if (isEnough && isPlayerAlive)
                    {
                        position = activationPoints[i];
                        return true;
                    }
                }
            }

            position = Vector3.zero;

            return false;
        }

        /// <summary>
        /// Only the raw distance is reported each frame; the task decides what counts as reached.
        /// </summary>
        private void CheckDistancePointReach()
        {
            if (!needCheckPointToReach || currentQuest == null)
            {
                return;
            }

            float distance = Vector3.Distance(playerPosition, positionOfPointToReach);
            currentQuest.CurrentTask.PointReachDistanceQuestAction(distance);
        }

        /// <summary>
        /// Every vehicle manager is asked, and each one returning true reports a distance. The task
        /// can therefore get more than one call in a frame.
        /// </summary>
        private void CheckDistanceEnemyCar()
        {
            if (!needCheckEnemyCarDistance || currentQuest == null)
            {
                return;
            }

            float distance = 0;
            for (var i = 0; i < vehicleManagers.Length; i++)
            {
                if (vehicleManagers[i].GetDistance(spawnedEnemyQwestCarID, playerPosition, out distance))
                {
                    currentQuest.CurrentTask.PlayerEnemyCarDistanceQuestAction(distance);
                }
            }
        }

        /// <summary>
        /// The flag is cleared before the fail check so the time-over condition fires once.
        /// Time.deltaTime follows Time.timeScale, so a 30-second limit at 60 fps and normal scale
        /// runs about 1800 frames.
        /// </summary>
        private void CheckQuestTimer()
        {
            if (!needCheckQuestTimer || currentQuest == null)
            {
                return;
            }
            questTimer -= Time.deltaTime;
            if (questTimer <= 0)
            {
                needCheckQuestTimer = false;
                QuestFailConditionHappens(QuestFailCondition.QuestTimeOver);
            }
        }

        /// <summary>
        /// Counts down like the quest timer but ends in the task's WaitingTimeOver, once, instead
        /// of a fail condition.
        /// </summary>
        private void CheckWaitTimer()
        {
            if (!needCheckWaitingTime || currentQuest == null)
            {
                return;
            }
            waitTimer -= Time.deltaTime;
            if (waitTimer <= 0)
            {
                needCheckWaitingTime = false;
                currentQuest.CurrentTask.WaitingTimeOver();
            }
        }

        /// <summary>
        /// All three lookups are rebuilt from scratch. Each line reports at most one position and
        /// quest, and lines reporting no quest are skipped.
        /// </summary>
        private void ActivateQuestsStartPoints()
        {
            questByActivationPointPosition.Clear();
            activationPointCordBySectors.Clear();
            mapPoints.Clear();

            for (int i = 0; i < questLines.Count; i++)
            {
                Vector3 position;
                Quest availableQuest;
                QuestLine questLine = questLines[i];
                questLine.ActivateQuestStartPoints(out position, out availableQuest);

                if (availableQuest == null)
                {
                    continue;
                }

                questByActivationPointPosition.Add(position, availableQuest);

                MapQuest mapQuestPoint = GenerateQuestDataForMap(availableQuest, questLine, position);

                mapPoints.Add(mapQuestPoint);

                // Grouping by sector lets EnoughCloseToActivate test only the points in active
                // sectors.
                int sector = sectorManager.GetSector(position);
                List<Vector3> questPositions;
                if (!activationPointCordBySectors.TryGetValue(sector, out questPositions))
                {
                    questPositions = new List<Vector3>();
                    activationPointCordBySectors.Add(sector, questPositions);
                }
                questPositions.Add(position);
            }
        }

        /// <summary>
        /// Rewards whose info is neither ShopItemInfo nor CurrencyInfo are left out of this UI list
        /// by the continue, though GiveReward still grants them. WeaponInfo or AmmoInfo marks an
        /// entry as a weapon reward.
        /// </summary>
        private List<RewardItem> GetUIRewardItems(Quest quest)
        {
            List<QuestReward> rewards = quest.GetRewards();

            List<RewardItem> items = new List<RewardItem>();

            for (int i = 0; i < rewards.Count; i++)
            {
                QuestReward questReward = rewards[i];
                RewardItem uiReward = new RewardItem();
                uiReward.Amount = questReward.Count;

                IInfo info = databaseManager.GetInfo<IInfo>(questReward.RewardName);
                if (info is WeaponInfo || info is AmmoInfo)
                {
                    uiReward.IsWeaponReward = true;
                }
                if (info is ShopItemInfo)
                {
                    var shopItemInfo = info as ShopItemInfo;
                    uiReward.Icon = shopItemInfo.Icon;
                }
                else if (info is CurrencyInfo)
                {
                    var curruncyInfo = info as CurrencyInfo;
                    uiReward.Icon = curruncyInfo.Icon;
                }
                else
                {
                    continue;
                }

                items.Add(uiReward);
            }

            return items;
        }

        /// <summary>
        /// MakeGlobalReference is called before the rewards are read. Id is a fresh runtime id on
        /// every rebuild, so ids from an earlier rebuild no longer match any entry.
        /// </summary>
        private MapQuest GenerateQuestDataForMap(Quest quest, QuestLine questLine, Vector3 position)
        {
            quest.MakeGlobalReference(questReferencesContainer);
            List<RewardItem> rewards = GetUIRewardItems(quest);
            QuestRewardMapInfo mapInfo = new QuestRewardMapInfo()
            {
                Description = localizationManager.Translate(quest.DescritionKey),
                Name = localizationManager.Translate(quest.TitleKey),
                IconSprite = questLine.QuestLineImage,
                Rewards = rewards
            };

            return new MapQuest()
            {
                MapIcon = questLine.MapIcon,
                Position = position,
                MapInfo = mapInfo,
                QuestId = quest.GetQuestId(),
                Id = generatorID.GetUniqueID(),
                QuestInstance = quest
            };
        }

        /// <summary>
        /// The UI list is built before storage changes. A repeatable quest's counter is kept under
        /// its quest id: a stored 2 becomes 3. Experience of 50 shows "+50 EXP".
        /// </summary>
        private void GiveReward(Quest quest)
        {
            int exp = quest.GetRewardExp();
            List<QuestReward> questRewards = quest.GetRewards();
            List<RewardItem> rewards = GetUIRewardItems(quest);

            if (quest.IsRepeatable) //save to prefs how much times we complete this quest to scale the reward
            {
                int amountOfRepetitions = preferenceManager.LoadValue<int>(quest.GetQuestId(), 0);
                preferenceManager.SaveValue<int>(quest.GetQuestId(), amountOfRepetitions + 1);
            }

            if (exp > 0)
            {
                expManager.AddExperience(exp);
                commonGameUIController.CreateInGameMessage("+" + exp.ToString() + " EXP", MessageType.Experience);
            }

            for (int i = 0; i < questRewards.Count; i++)
            {
                QuestReward questReward = questRewards[i];
                IInfo rewardInfo = databaseManager.GetInfo<IInfo>(questReward.RewardName);
                // Weapons and clothes are granted only if not already bought, with a count of 1,
                // and a new weapon is equipped if it is not already. Any other reward changes its
                // stored count by Count.
                if (rewardInfo is WeaponInfo)
                {
                    if (!storageManager.IsItemBought(questReward.RewardName))
                    {
                        storageManager.SetItemCount(questReward.RewardName, 1);
                        if (!slotsManager.IsItemEquipped(questReward.RewardName))
                        {
                            slotsManager.EquipItem(questReward.RewardName);
                        }
                    }
                }
                else if (rewardInfo is ClothesInfo)
                {
                    if (!storageManager.IsItemBought(questReward.RewardName))
                    {
                        storageManager.SetItemCount(questReward.RewardName, 1);
                    }
                }
                else
                {
                    storageManager.ChangeItemCount(questReward.RewardName, questReward.Count);
                }
            }
            rewardUIController.ShowReward(rewards);
        }

        /// <summary>
        /// Start points are hidden and map entries cleared, but the lookup dictionaries stay;
        /// TryToActivateQuest ignores them while currentQuest is set.
        /// </summary>
        private void DeactivateQuestStartpoint()
        {
            for (int i = 0; i < questLines.Count; i++)
            {
                questLines[i].DeactivateQuestStartPoints();
            }

            mapPoints.Clear();
        }

        /// <summary>
        /// Order matters: start points are hidden and leftover quest state is released first.
        /// currentQuest is set before StartQuest runs, so events forwarded while the quest starts
        /// reach it.
        /// </summary>
        private void StartQuest(Quest quest)
        {
            if (currentQuest != null)
            {
                throw new Exception("Some quest already activated");
            }

            DeactivateQuestStartpoint();

            ResetVariables();

            currentQuest = quest;
            currentQuest.MakeGlobalReference(questReferencesContainer);
            currentQuest.StartQuest();
            timedAnalyticsManager.SendEvent(AnalyticsEventType.QuestStart, currentQuest.AnalyticId);

            if (quest.RunAdsOnStart && adsManager.IsInterstitialReady())
            {
                adsManager.ShowInterstitial();
            }
        }

        /// <summary>
        /// Every frame the arrow either follows the quest car or is hidden, so clearing the flag or
        /// losing the car's position hides it on the next frame.
        /// </summary>
        private void HighlightPlayerCar()
        {
            if (needHighlightPlayerCar)
            {
                Vector3 position = Vector3.zero;
                if (spawnedQwestCarID != -1
                    && smartCarManager.GetVehiclePosition(spawnedQwestCarID, out position))
                {
                    greenArrow.transform.position = position;
                    SetActiveGreenArrow(true);
                }
                else
                {
                    SetActiveGreenArrow(false);
                }
            }
            else
            {
                SetActiveGreenArrow(false);
            }
        }

        private void HighlightEnemyCar()
        {
            if (needHighlightEnemyCar)
            {
                Vector3 position = Vector3.zero;
                if (spawnedEnemyQwestCarID != -1
                    && smartCarManager.GetVehiclePosition(spawnedEnemyQwestCarID, out position))
                {
                    redArrow.transform.position = position;
                    SetActiveRedArrow(true);
                }
                else
                {
                    SetActiveRedArrow(false);
                }
            }
            else
            {
                SetActiveRedArrow(false);
            }
        }

        /// <summary>
        /// SetActive is called only when activeInHierarchy differs from the wanted state, avoiding
        /// a call every frame.
        /// </summary>
        private void SetActiveGreenArrow(bool value)
        {
            if (greenArrow != null
                && greenArrow.activeInHierarchy != value)
            {
                greenArrow.SetActive(value);
            }
        }

        private void SetActiveRedArrow(bool value)
        {
            if (redArrow != null
                && redArrow.activeInHierarchy != value)
            {
                redArrow.SetActive(value);
            }
        }

        /// <summary>
        /// Called when a quest starts, when it finishes and on a listed fail condition. It releases
        /// both cars, the NPCs, the prefab and the quest weapon, then clears all six flags. Timer
        /// values, reach point and way points keep their values, and the flags gate their use.
        /// </summary>
        private void ResetVariables()
        {
            ReleaseEnemyQuestCar();
            ReleaseSpawnedQuestCar();
            ReleaseSpawnedQuestNPCs();
            RemoveSpawnedCustomPrefab();
            UnequipQuestWeapon();
            needCheckPointToReach = false;
            needCheckEnemyCarDistance = false;
            needCheckQuestTimer = false;
            needCheckWaitingTime = false;
            needHighlightPlayerCar = false;
            needHighlightEnemyCar = false;
        }
    }
}
