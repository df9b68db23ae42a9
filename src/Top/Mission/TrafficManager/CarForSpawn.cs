/*
 * Stores, as an editor-created asset, one vehicle name and a list of NPC names, which default to a
 * single vehicle entry and a single NPC entry.
 */
using UnityEngine;

namespace Brarorix.Top.Mission.TrafficManager
{
    [CreateAssetMenu(fileName = "CarForSpawn", menuName = "TrafficManager/CarForSpawn for TrafficManager", order = 0)]
    public class CarForSpawn : ScriptableObject
    {
        [SelectiveString("Vehicle")] public string VehicleName = "DefaultVehicle";

        [SelectiveString("NPC")] public string[] NPCName = {"DefaultNPC"};
    }
}
