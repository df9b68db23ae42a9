using System;
using System.Collections.Generic;
using UnityEngine;

namespace Brarorix.Top.Mission.RoadSystem
{
    /// <summary>
    /// One node of a road map (pedestrian or car). Links are indexes into the same map's list.
    /// </summary>
    [Serializable]
    public class RoadPoint
    {
        public Vector3 Point;
        public Quaternion Rotation;
        public bool Spawner;
        public float SpeedLimit;
        public bool Parking;
        public bool IsGuard;
        public List<string> NPCsTypes = new List<string>();
        public List<int> LinkedPointIndexes = new List<int>();

        /// <summary>
        /// Distance at which a walker counts the point as reached.
        /// </summary>
        public float ReachRadius = 1f;
    }
}
