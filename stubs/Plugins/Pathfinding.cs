// Stand-in for the A* Pathfinding Project (Pathfinding): Seeker, Path, GraphNode and Int3, over
// the graph the scene's map sets in AstarPath.
using System;
using System.Collections.Generic;
using System.Linq;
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

    /// <summary>
    /// Searches the graph with A*: from the node nearest the start to the one nearest the end,
    /// along connections, by straight-line distance. The path is handed on at once.
    /// </summary>
    public class Seeker : MonoBehaviour
    {
        public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback)
        {
            Path found = new Path();
            List<GraphNode> graph = AstarPath.graph;
            if (graph.Count > 0)
            {
                GraphNode from = Nearest(graph, start), to = Nearest(graph, end);
                Dictionary<GraphNode, GraphNode> cameFrom = new Dictionary<GraphNode, GraphNode>();
                Dictionary<GraphNode, float> cost = new Dictionary<GraphNode, float> { { from, 0f } };
                List<GraphNode> open = new List<GraphNode> { from };
                while (open.Count > 0)
                {
                    GraphNode current = open.OrderBy(node => cost[node] + Distance(node, to)).First();
                    if (current == to)
                    {
                        for (GraphNode step = to; step != from; step = cameFrom[step])
                        {
                            found.path.Insert(0, step);
                        }
                        found.path.Insert(0, from);
                        break;
                    }
                    open.Remove(current);
                    foreach (GraphNode next in current.connections)
                    {
                        float through = cost[current] + Distance(current, next);
                        if (!cost.ContainsKey(next) || through < cost[next])
                        {
                            cost[next] = through;
                            cameFrom[next] = current;
                            if (!open.Contains(next))
                            {
                                open.Add(next);
                            }
                        }
                    }
                }
            }
            callback?.Invoke(found);
            return found;
        }

        private static GraphNode Nearest(List<GraphNode> graph, Vector3 place)
        {
            return graph.OrderBy(node => Vector3.Distance((Vector3)node.position, new Vector3(place.x, place.y, 0))).First();
        }

        private static float Distance(GraphNode a, GraphNode b)
        {
            return Vector3.Distance((Vector3)a.position, (Vector3)b.position);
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
