/*
 * Scene marker naming an NPC to spawn; its spawn position and rotation are read live from the
 * object's transform.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.QuestManager.QuestSupportElements
{
    public class QuestActorSpawn : MonoBehaviour
    {
        [SelectiveString("NPC")] public string NPCName;

        public Vector3 SpawmPosition { get => transform.position; }
        public Quaternion SpawnRotation { get => transform.rotation; }
    }
}
