/*
 * Path requests keyed by an int id: create one between two points for an agent kind, read its
 * points into the caller's list, then remove it. Each step returns bool.
 */
using Brarorix.Injectro.Core;
using System.Collections.Generic;
using Unity.Collections;
using UnityEngine;

namespace Brarorix.Top.Mission.Pathfinding
{
    /// <summary>
    /// Car is the only agent kind, so it is also the default.
    /// </summary>
    public enum RequestAgent
    {
        Car
    }

    public interface IPathfindManager : IPostResolved, IBean
    {
        bool CreatePathRequest(int id, Vector3 from, Vector3 toPoint, RequestAgent agent);
        bool GetPointsFromPathRequest(int id, ref List<Vector3> points);
        bool RemovePathRequest(int id);
    }
}
