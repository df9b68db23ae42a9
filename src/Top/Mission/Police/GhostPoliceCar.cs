/*
 * Plain data record for a police car: its id, car name, NPC names, position, rotation and next
 * road point.
 */
using Brarorix.Top.Mission.RoadSystem;
using UnityEngine;
using Brarorix.Top.Mission.SmartCars;

namespace Brarorix.Top.Mission.Police
{
    public class GhostPoliceCar
    {
        public int ID;
        public string CarName;
        public string[] NpcNames;
        public Vector3 Pos;
        public Quaternion Rot;
        public RoadPoint NextRoadPoint;
    }
}
