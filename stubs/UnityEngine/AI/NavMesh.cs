// Stand-in of the Unity engine's navigation (UnityEngine.AI): a flat open navmesh. A sample finds
// the point asked for, and an agent's path to a target is the straight line from where it stands,
// computed at once.
namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
    }

    public sealed class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>Every point lies on the open navmesh: the hit is the source point.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public int areaMask { get; set; } = NavMesh.AllAreas;
        public bool pathPending => false;
        public NavMeshPath path { get; set; } = new NavMeshPath();

        /// <summary>The path is the straight line from the agent to the target, ready at once.</summary>
        public bool SetDestination(Vector3 target)
        {
            path.corners = new[] { transform.position, target };
            return true;
        }
    }
}
