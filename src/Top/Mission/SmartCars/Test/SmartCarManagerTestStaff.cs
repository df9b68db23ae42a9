/*
 * Scene component that gives the tests their car and NPC data, a player position, and car spawn
 * points.
 */
using Brarorix.Top.Mission.NPC;
using Brarorix.Top.Mission.Vehicle.Car;
using UnityEngine;

namespace Brarorix.Top.Mission.SmartCars.Test
{
    public class SmartCarManagerTestStaff: MonoBehaviour
    {
        public CarInfo TestInfo;
        public NPCInfo TestNpCinfo;
        public Transform PlayerPosition;
        public Transform[] SpawnPositions;
    }
}
