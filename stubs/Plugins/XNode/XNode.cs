// Stand-in of xNode (node graphs kept as ScriptableObject assets): a graph holds its nodes and each
// node knows its graph. The game's graphs link their states through their own fields, so no ports
// are written here.
using System.Collections.Generic;
using UnityEngine;

namespace XNode
{
    /// <summary>A graph asset: the nodes it holds.</summary>
    public abstract class NodeGraph : ScriptableObject
    {
        public List<Node> nodes = new List<Node>();

        /// <summary>Creates a node of type T in this graph.</summary>
        public T AddNode<T>() where T : Node
        {
            var node = CreateInstance<T>();
            node.graph = this;
            nodes.Add(node);
            return node;
        }
    }

    /// <summary>One node of a graph.</summary>
    public abstract class Node : ScriptableObject
    {
        public NodeGraph graph;
    }
}
