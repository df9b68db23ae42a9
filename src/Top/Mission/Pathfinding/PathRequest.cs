/*
 * Holds one path query: its endpoints, the corner points found, the NavMeshAgent lent to it while
 * it runs, an expiry time and a bit-flag status. Each call sets or clears status bits.
 * GetStatusFlag needs every bit of its mask, while GetStatusOrFlags needs only one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace Brarorix.Top.Mission.Pathfinding
{
    public class PathRequest
    {
        [Flags]
        public enum PathRequestStatus
        {
            None = 0,
            WasDelete = (1 << 0),
            IsRunning = (1 << 1),
            IsComplete = (1 << 2),
            IsBroken = (1 << 3)
        }
        
        public readonly Vector3 from;
        public readonly Vector3 TargetPoint;

        public readonly List<Vector3> Points;
        public NavMeshAgent Agent;
        public float RemoveTime;

        private PathRequestStatus status;

        public PathRequest(Vector3 from, Vector3 point)
        {
            this.from = from;
            TargetPoint = point;
            Points = new List<Vector3>(20);
            Agent = null;
            status = PathRequestStatus.None;
        }

        public void FillPointsFromAgent()
        {
            Points.Clear();
            // Agent must be set, and the list is replaced with that agent's current path corners.
            Points.AddRange(Agent.path.corners);
        }

        public void SetStatusFlag(PathRequestStatus flag, bool value)
        {
            if (value) status |= flag;
            else status &= ~flag;
        }

        public bool GetStatusFlag(PathRequestStatus flag)
        {
            // With None as the mask this always returns true.
            return (status & flag) == flag;
        }

        public bool GetStatusOrFlags(PathRequestStatus flags)
        {
            return (status & flags) != 0;
        }
    }
}
