/*
 * Declares the quest runtime contract. It covers finishing quests; spawning and releasing quest
 * cars, NPCs and custom prefabs; waypoints and map entries; timers and distance checks; and the
 * game events a running quest listens to. Its event methods mirror the callbacks in IQuestAction,
 * and it also equips and removes quest weapons and highlights quest cars.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.Map;
using Brarorix.Top.Global.Map;
using Brarorix.Top.Mission.Fraction;
using Brarorix.Top.Mission.SmartCars;
using Brarorix.Top.Mission.NPC;
using UnityEngine;
using System.Collections.Generic;
using Brarorix.Top.Common.Weapon;

namespace Brarorix.Top.Mission.QuestManager
{
    public interface IQuestManager : IBean
    {
        /// <summary>
        /// FinishQuest takes an explicit quest and its outcome, while CompleteCurrentQuest and
        /// FailCurrentQuest act on whichever quest is current.
        /// </summary>
        void FinishQuest(Quest quest, bool isCompleted);
        void CompleteCurrentQuest();
        void FailCurrentQuest();
        void RemoveSpawnedCustomPrefab();
        void ResetCriminal();
        bool IsQuestFinished(string questId);
        void SpawnCustomPrefab(GameObject spawnedPrefab, Vector3 pos, Quaternion rot);
        /// <summary>
        ///   <para>Teleport Player to pos. Quaternion rot has not implemented.</para>
        /// </summary>
        bool TeleportPlayer(Vector3 pos, Quaternion rot);
        /// <summary>
        /// Waypoints are set and read back as a whole List of positions rather than one point at a
        /// time.
        /// </summary>
        void SetQuestWayPoints(List<Vector3> points);
        List<Vector3> GetQuestWayPoints();
        /// <summary>
        /// Map quests are addressed by an int map id, both for looking up their map info and for
        /// starting them.
        /// </summary>
        IBaseMapInfo GetQuestMapInfo(int questMapId);
        void StartQuestFromMap(int questMapId);
        /// <summary>
        /// Both quest car spawns take a Transform as the spawn point and a car behaviour type; the
        /// enemy variant also takes an array of NPC names.
        /// </summary>
        void SpawnQuestCarAtPosition(string vehicleName, SmartCarManager.CarBehaviourType carBehaviourType, Transform spawnPosition);
        void SpawnEnemyQuestCarAtPosition(string vehicleName, string[] npcNames, SmartCarManager.CarBehaviourType carBehaviourType, Transform spawnPosition);
        int SpawnQuestNPC(string npcName, Vector3 pos, Quaternion rot, NPCBehaviourType behaviour);

        int GetSpawnedQuestNPCCount();

        int GetIDSpawnedQuestCar();
        int GetIDSpawnedEnemyCar();
        bool IsIDQuestNPC(int id);
        /// <summary>
        /// Each of these four setters takes a single bool, acting as one on/off switch for one kind
        /// of check.
        /// </summary>
        void SetCheckDistanceEnemyCar(bool value);
        void SetCheckDistanceReachPoint(bool value);
        void SetCheckQuestTimer(bool value);
        void SetCheckWaitingTimer(bool value);

        void SetReachPoint(Vector3 position);
        void SetQuestTime(float value);

        /// <summary>
        /// Returns a bool and passes the remaining time back through an out float.
        /// </summary>
        bool GetQuestTimer(out float timeLeft);
        void SetWaitTime(float value);

        void NpcKilledAction(int ownerID, int otherID, Vector3 killPos, FractionType fraction);
        void NPCChangeHPAction(int ownerID, int otherID, Vector3 npcPos, FractionType fraction, float currentHP, float maxHP);
        void PickUpQuestItemAction(string pickupName, int amount);
        void PlayerCarChangeHPAction(float currentHealth, float defaultHealth);
        void PlayerGetOutVehicleAction(Vector3 pos);
        void PlayerGetInVehicleAction(int vehicleID, string vehicleName);
        void PlayerWasDie();
        /// <summary>
        /// Quest NPCs can be released all at once or one at a time by id; the player quest car and
        /// the enemy quest car each have their own release call.
        /// </summary>
        void ReleaseSpawnedQuestCar();
        void ReleaseSpawnedQuestNPCs();
        void ReleaseSpawnedQuestNPC(int id);
        void ReleaseEnemyQuestCar();
        void ActivateSmartNPCAction(int id);
        void NPCRemoveFromInactiveSector(int npcID);
        void VehicleWasDestroy(int vehicleID);
        void VehicleRemoveFromInactiveSector(int vehicleID);
        void EquipQuestWeapon(string nameWeapon);
        void UnequipQuestWeapon();
        void HighlightPlayerQuestCar(bool value);
        void HighlightEnemyQuestCar(bool value);

        /// <summary>
        /// These three actor queries take an index rather than a runtime id.
        /// </summary>
        Vector3 GetQuestActorPosition(int index);
        Quaternion GetQuestActorRotation(int index);
        bool IsQuestActorAllRight(int index);
    }
}
