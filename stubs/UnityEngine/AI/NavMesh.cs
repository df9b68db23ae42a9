// Stand-in of the Unity engine's navigation (UnityEngine.AI). No navmesh is baked here: a sample
// finds no point, and an agent keeps its settings and computes no path.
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

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask) { hit = default; return false; }
    }

    public class NavMeshAgent : Behaviour
    {
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public int areaMask { get; set; } = NavMesh.AllAreas;
        public bool pathPending => false;
        public NavMeshPath path { get; set; } = new NavMeshPath();

        /// <summary>With no navmesh the request fails, as Unity's does off the mesh.</summary>
        public bool SetDestination(Vector3 target) { return false; }
    }
}
