/*
 * Instant quest step that spawns spawnedPrefab through the quest manager at spawnPosition's
 * position and rotation, read at setup time; the previous custom prefab is removed before
 * spawning.
 */
using Brarorix.Top.Mission.QuestManager.Tasks;
using UnityEngine;

namespace Brarorix.Top.Mission.QuestManager.Tasks
{
    public class SpawnCustomPrefabTask : AbstractTask
    {
        [SerializeField] private GameObject spawnedPrefab;
        [SerializeField] private Transform spawnPosition;

        protected override void SetUpTask()
        {
            questReferencesContainer.questManager.RemoveSpawnedCustomPrefab();
            Vector3 pos = spawnPosition.position;
            Quaternion rot = spawnPosition.rotation;
            questReferencesContainer.questManager.SpawnCustomPrefab(spawnedPrefab, pos, rot);
            FinishTask();
        }
    }
}
