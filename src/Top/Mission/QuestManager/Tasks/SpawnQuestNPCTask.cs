/*
 * Instant quest step that replaces the quest's spawned NPCs: setup releases any already spawned,
 * spawns one NPC for each entry of spawnsNPC, then finishes.
 */
using Brarorix.Top.Mission.NPC;
using Brarorix.Top.Mission.QuestManager.Tasks;
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Brarorix.Top.Mission.QuestManager.Tasks
{
    /// <summary>
    /// Inspector-editable entry giving an NPC name, a transform whose position and rotation are
    /// read at spawn time, and that NPC's behaviour type.
    /// </summary>
    [Serializable]
    class QwestNPCSpawn
    {
        [SelectiveString("NPC")] public string NPCName;
        public Transform SpawnPosition;
        public NPCBehaviourType BehaviourType;
    }
    public class SpawnQuestNPCTask : AbstractTask
    {
        [SerializeField] private List<QwestNPCSpawn> spawnsNPC;

        protected override void SetUpTask()
        {
            questReferencesContainer.questManager.ReleaseSpawnedQuestNPCs();
            SpawnNPC();
            FinishTask();
        }

        private void SpawnNPC()
        {
            foreach (var npcSpawn in spawnsNPC)
            {
                string npcName = npcSpawn.NPCName;
                Vector3 pos = npcSpawn.SpawnPosition.position;
                Quaternion rot = npcSpawn.SpawnPosition.rotation;
                NPCBehaviourType behaviourType = npcSpawn.BehaviourType;
                questReferencesContainer.questManager.SpawnQuestNPC(npcName, pos, rot, behaviourType);
            }
        }
    }
}
