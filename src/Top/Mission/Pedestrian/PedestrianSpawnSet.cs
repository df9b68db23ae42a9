/*
 * Serializable database entry naming a pedestrian spawn set and listing NPC names to spawn;
 * GetName returns the set's name.
 */
using System;
using Brarorix.Top.Common.Database;
using UnityEngine;

namespace Brarorix.Top.Mission.Pedestrian
{
    [Serializable]
    public class PedestrianSpawnSet : IInfo
    {
        [SelectiveString("PedestrianSpawnSet")] public string PedestrianSpawnSetName;
        [SelectiveString("NPC")] public string[] SpawnNPC;
        
        public string GetName()
        {
            return PedestrianSpawnSetName;
        }
    }
}
