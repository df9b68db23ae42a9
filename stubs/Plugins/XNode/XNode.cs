// Stand-in of xNode (node graphs kept as ScriptableObject assets). The game's graphs link their
// states through their own fields, so only the base classes are needed.
using UnityEngine;

namespace XNode
{
    /// <summary>A graph asset.</summary>
    public abstract class NodeGraph : ScriptableObject
    {
    }

    /// <summary>One node of a graph.</summary>
    public abstract class Node : ScriptableObject
    {
    }
}
