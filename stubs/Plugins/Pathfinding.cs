// Stand-in for the A* Pathfinding Project (Pathfinding): Seeker, Path, GraphNode and Int3. The
// road-graph search is not here yet, so a path has no nodes.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    /// <summary>
    /// A position in whole millimetres: Precision units to one world unit.
    /// </summary>
    public struct Int3
    {
        public const int Precision = 1000;

        public int x;
        public int y;
        public int z;

        public static explicit operator Vector3(Int3 p)
        {
            return new Vector3(p.x / (float)Precision, p.y / (float)Precision, p.z / (float)Precision);
        }

        public static explicit operator Int3(Vector3 p)
        {
            return new Int3 { x = (int)Math.Round(p.x * Precision), y = (int)Math.Round(p.y * Precision), z = (int)Math.Round(p.z * Precision) };
        }
    }

    public class GraphNode
    {
        public Int3 position;
        /// <summary>
        /// The nodes reached from this one.
        /// </summary>
        public List<GraphNode> connections = new List<GraphNode>();
    }

    /// <summary>
    /// The graph that seekers search, set by the scene's map when it loads.
    /// </summary>
    public static class AstarPath
    {
        public static List<GraphNode> graph = new List<GraphNode>();
    }

    public class Path
    {
        /// <summary>
        /// The nodes from start to end.
        /// </summary>
        public List<GraphNode> path = new List<GraphNode>();
    }

    public delegate void OnPathDelegate(Path p);

    public class Seeker : MonoBehaviour
    {
        // pending #8
        public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback)
        {
            Path found = new Path();
            callback?.Invoke(found);
            return found;
        }
    }
}

namespace Pathfinding.Serialization.JsonFx
{
    // Only named in a using. A namespace with no type isn't written to the assembly, and the
    // game's using would then not compile; this type keeps it.
    internal static class NamespaceMarker
    {
    }
}
