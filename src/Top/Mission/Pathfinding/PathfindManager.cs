/*
 * Solves path queries with a fixed pool of NavMeshAgents that never move by themselves, and does
 * the work only every few frames. CreatePathRequest files a request under a caller ID and queues
 * it. Each pass collects finished work, gives at most one queued request a free agent placed near
 * its start, and expires at most one stale request. Callers poll GetPointsFromPathRequest and drop
 * a request with RemovePathRequest. PostResolved resets every collection and must run first.
 */
using Brarorix.Injectro.Core;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace Brarorix.Top.Mission.Pathfinding
{
    [Singleton]
    public class PathfindManager : MonoBehaviour, IPathfindManager, IPostResolved
    {
        [SerializeField] private NavMeshAgent[] navMeshAgentsCars;

        [SerializeField] private int updateRequestAveryoneFrame = 3;
        [SerializeField] private float requestLifetime = 5;

        private readonly Dictionary<int, PathRequest> pathRequests = new Dictionary<int, PathRequest>(10);
        private readonly List<PathRequest> pathRequestsInWork = new List<PathRequest>(10);
        private readonly List<PathRequest> removeFromRequestsInWork = new List<PathRequest>(10);
        private readonly Queue<PathRequest> pathRequestsQueue = new Queue<PathRequest>();
        private readonly Queue<NavMeshAgent> freeAgentsQueue = new Queue<NavMeshAgent>();

        private int navAreaMask;
        private NavMeshHit navMeshHit;

        public void PostResolved()
        {
            pathRequestsQueue.Clear();
            freeAgentsQueue.Clear();
            for (int i = 0; i < navMeshAgentsCars.Length; i++)
            {
                NavMeshAgent agent = navMeshAgentsCars[i];
                // Agents only compute paths: position and rotation updates are off, and each agent
                // stays disabled until it is lent out.
                agent.updatePosition = false;
                agent.updateRotation = false;
                agent.enabled = false;
                freeAgentsQueue.Enqueue(agent);
            }

            // Start points are sampled with the first agent's area mask, so the array needs at
            // least one agent.
            navAreaMask = navMeshAgentsCars[0].areaMask;

            pathRequests.Clear();
            pathRequestsInWork.Clear();
            removeFromRequestsInWork.Clear();
        }

        
        /// <summary>
        /// Создает новый запрос на получение пути до нужной точки.
        /// </summary>
        /// <param name="id"> Айдишник запроса, то как мы будем узнавать, имеет ли данный из</param>
        /// <param name="from"> Точка начала прокладывания пути</param>
        /// <param name="toPoint">Точка конца прокладывания пути</param>
        /// <returns>True - запрос был добавлен. False - запрос уже существует</returns>
        public bool CreatePathRequest(int id, Vector3 from, Vector3 toPoint, RequestAgent agent)
        {
            // An existing ID is not replaced: the old request is marked deleted and dropped, and
            // false is returned, so a second call with that ID creates a fresh request.
            if (pathRequests.ContainsKey(id))
            {
                RemovePathRequest(id);
                return false;
            }

            // Example: with requestLifetime 5, a request made 10 s after load gets RemoveTime 15.
            PathRequest request = new PathRequest(from, toPoint) {RemoveTime = Time.timeSinceLevelLoad + requestLifetime};
            pathRequests.Add(id, request);
            pathRequestsQueue.Enqueue(request);
            return true;
        }

        /// <summary>
        /// Получает пути из запроса. 
        /// </summary>
        /// <param name="id"> Айдишник запроса </param>
        /// <param name="points"> Точки на пути из запроса. Если запрос не был решен, они будут пустые</param>
        /// <returns>True - если запрос был решен. False - запрос еще в работе</returns>
        public bool GetPointsFromPathRequest(int id, ref List<Vector3> points)
        {
            if (pathRequests.TryGetValue(id, out PathRequest request))
            {
                if (request.GetStatusFlag(PathRequest.PathRequestStatus.IsComplete))
                {
                    points.Clear();
                    points.AddRange(request.Points);
                    return true;
                }

                // A broken request has no path; it is reported as finished with no points.
                if (request.GetStatusFlag(PathRequest.PathRequestStatus.IsBroken))
                {
                    points.Clear();
                    return true;
                }

                // Polling a pending request pushes its expiry forward, so a caller that keeps
                // asking keeps the request alive.
                request.RemoveTime = Time.timeSinceLevelLoad + requestLifetime;
                return false;
            }

            return false;
        }

        /// <summary>
        /// Удалить просьбу на путь.
        /// </summary>
        /// <param name="id">Id просьбы</param>
        ///  <returns>True - запрос был удален. False - не удален запрос не был добавлен</returns>
        public bool RemovePathRequest(int id)
        {
            if (pathRequests.TryGetValue(id, out PathRequest request))
            {
                // The same object may still be in the queue or the in-work list, and processing
                // drops it there once it sees this flag.
                request.SetStatusFlag(PathRequest.PathRequestStatus.WasDelete, true);
                return pathRequests.Remove(id);
            }

            return false;
        }

        private void Update()
        {
            // With the default of 3, a pass runs only on frames whose count is divisible by 3.
            if (Time.frameCount % updateRequestAveryoneFrame != 0) return;
            ProcessPathRequests();
        }

        private void ProcessPathRequests()
        {
            removeFromRequestsInWork.Clear();
            for (int i = 0; i < pathRequestsInWork.Count; i++)
            {
                PathRequest request = pathRequestsInWork[i];
                // The break ends the scan at the first finished, deleted or broken request, so one
                // is collected per pass and any others wait for the next pass.
                if (request.GetStatusOrFlags(PathRequest.PathRequestStatus.WasDelete |
                                             PathRequest.PathRequestStatus.IsComplete |
                                             PathRequest.PathRequestStatus.IsBroken))
                {
                    removeFromRequestsInWork.Add(request);
                    break;
                }

                // When the agent has no path pending, its corners are copied and the request moves
                // from running to complete. The agent is released on a later pass.
                if (!request.Agent.pathPending)
                {
                    request.FillPointsFromAgent();
                    request.SetStatusFlag(PathRequest.PathRequestStatus.IsRunning, false);
                    request.SetStatusFlag(PathRequest.PathRequestStatus.IsComplete, true);
                }
            }

            for (int i = 0; i < removeFromRequestsInWork.Count; i++)
            {
                PathRequest request = removeFromRequestsInWork[i];
                NavMeshAgent agent = request.Agent;
                request.Agent = null;
                if (agent != null)
                {
                    agent.enabled = false;
                    freeAgentsQueue.Enqueue(agent);
                }

                // Removal runs after the scan so the list does not change while it is being
                // iterated.
                pathRequestsInWork.Remove(request);
            }

            if (pathRequestsQueue.Count > 0 && freeAgentsQueue.Count > 0)
            {
                PathRequest request = pathRequestsQueue.Dequeue();
                // A request deleted while still queued is dequeued and dropped here without taking
                // an agent.
                if (!request.GetStatusFlag(PathRequest.PathRequestStatus.WasDelete))
                {
                    // If no NavMesh point lies within 10 units of the start, the request is marked
                    // broken and never gets an agent.
                    if (NavMesh.SamplePosition(request.from, out navMeshHit, 10/*оно ж особо не используется*/, navAreaMask))
                    {
                        NavMeshAgent agent = freeAgentsQueue.Dequeue();
                        request.Agent = agent;
                        request.SetStatusFlag(PathRequest.PathRequestStatus.IsRunning, true);

                        agent.transform.position = navMeshHit.position;
                        agent.enabled = true;
                        agent.SetDestination(request.TargetPoint);
                        pathRequestsInWork.Add(request);
                    }
                    else
                    {
                        request.SetStatusFlag(PathRequest.PathRequestStatus.IsBroken, true);
                    }
                }

            }

            foreach (var pair in pathRequests)
            {
                PathRequest request = pair.Value;
                // Running requests never expire. Any other request expires once RemoveTime has
                // passed, and polling a complete one does not move its time.
                if (Time.timeSinceLevelLoad > request.RemoveTime &&
                    !request.GetStatusFlag(PathRequest.PathRequestStatus.IsRunning))
                {
                    NavMeshAgent agent = request.Agent;
                    request.Agent = null;
                    if (agent != null)
                    {
                        agent.enabled = false;
                        freeAgentsQueue.Enqueue(agent);
                    }

                    pathRequests.Remove(pair.Key);
                    // Returning right after the removal stops enumeration of the dictionary that
                    // was just changed, and limits expiry to one request per pass.
                    return;
                }
            }
        }
    }
}
