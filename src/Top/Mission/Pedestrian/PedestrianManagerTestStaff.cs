/*
 * Scene component holding the NPC info and spawn set returned by the test database substitute.
 */
using Brarorix.Top.Mission.NPC;
using UnityEngine;

namespace Brarorix.Top.Mission.Pedestrian
{
    public class PedestrianManagerTestStaff : MonoBehaviour
    {
        public NPCInfo testInfo;
        public PedestrianSpawnSet spawnSet;
    }
}
