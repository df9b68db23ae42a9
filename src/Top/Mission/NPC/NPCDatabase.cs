/*
 * A database asset of NPCInfo entries. Its editor context-menu action puts every object under each
 * entry's model and ragdoll prefabs onto layer 15.
 */
using Brarorix.Top.Common.Database;
using UnityEngine;

namespace Brarorix.Top.Mission.NPC
{
    [CreateAssetMenu(fileName = "NPCDatabase", menuName = "Databases/NPCDatabase")]
    public class NPCDatabase : Database<NPCInfo>
    {
        private const int NPCLayer = 15;
        [ContextMenu("FixNPCLayers")]        
        private void FixNPCLayers()
        {
            foreach (var info in GetEntities())
            {
                ChangeObjectLayer(info.ModelPrefab);
                ChangeObjectLayer(info.RagdollPrefab);
            }
        }

        private void ChangeObjectLayer(GameObject obj)
        {
            // Passing true includes inactive children, so disabled parts of the prefab are moved
            // to the layer as well.
            var transforms = obj.GetComponentsInChildren<Transform>(true);
            foreach (var tr in transforms)	       
                tr.gameObject.layer = NPCLayer;	                  
        }
    }
}
