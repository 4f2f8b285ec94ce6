/*
 * Finds a path of least total weight with Dijkstra's algorithm. The input adjacency is copied into
 * a working graph, with reverse edges added when undirected is set. Nodes are then settled in
 * order of distance taken from a sorted set, each improvement recording the node's predecessor,
 * and the path is rebuilt by walking predecessors back from end.
 */
using System;
using System.Collections.Generic;

namespace Branelor.MathTools
{
    public static class Dijkstra
    {
        /// <summary>
        /// Shortest path from start to end.
        /// </summary>
        /// <param name="edges">node → (neighbour, weight) for each edge leaving the node</param>
        /// <param name="undirected">true: each edge may also be walked from the neighbour back to the node</param>
        /// <returns>the nodes from start to end; empty if end can't be reached</returns>
        public static List<int> FindShortestPath(Dictionary<int, List<Tuple<int, double>>> edges, int start, int end, bool undirected)
        {
            // A working copy leaves the caller's dictionary untouched and gives room for the
            // reverse edges of the undirected case.
            var graph = new Dictionary<int, List<Tuple<int, double>>>();
            foreach (var node in edges)
            {
                foreach (var edge in node.Value)
                {
                    AddEdge(graph, node.Key, edge.Item1, edge.Item2);
                    if (undirected)
                    {
                        AddEdge(graph, edge.Item1, node.Key, edge.Item2);
                    }
                }
            }

            var distance = new Dictionary<int, double> { [start] = 0.0 };
            var previous = new Dictionary<int, int>();
            var done = new HashSet<int>();
            // Entries sort by distance and then by node id; an improved distance adds a new entry
            // and leaves the old one in place, and such stale entries are skipped when popped
            // because their node is already settled.
            var queue = new SortedSet<Tuple<double, int>> { Tuple.Create(0.0, start) };

            while (queue.Count > 0)
            {
                var current = queue.Min;
                queue.Remove(current);
                int node = current.Item2;
                if (!done.Add(node))
                {
                    continue;
                }
                // When end is popped its distance is final, so the rest of the graph need not be
                // explored.
                if (node == end)
                {
                    break;
                }

                // A node that only appears as a target has no outgoing list.
                if (!graph.TryGetValue(node, out var neighbours))
                {
                    continue;
                }
                foreach (var edge in neighbours)
                {
                    double d = current.Item1 + edge.Item2;
                    if (!done.Contains(edge.Item1) && (!distance.TryGetValue(edge.Item1, out var known) || d < known))
                    {
                        distance[edge.Item1] = d;
                        previous[edge.Item1] = node;
                        queue.Add(Tuple.Create(d, edge.Item1));
                    }
                }
            }

            var path = new List<int>();
            if (!done.Contains(end))
            {
                return path;
            }
            // Example: edges 1→2 (1), 2→3 (1), 1→3 (5), start 1, end 3: node 3 first gets 5 from
            // node 1, then 2 via node 2, so previous holds 3→2 and 2→1 and the path is [1, 2, 3];
            // when start equals end the loop is skipped and the path is [start].
            for (int node = end; node != start; node = previous[node])
            {
                path.Add(node);
            }
            path.Add(start);
            path.Reverse();
            return path;
        }

        private static void AddEdge(Dictionary<int, List<Tuple<int, double>>> graph, int from, int to, double weight)
        {
            if (!graph.TryGetValue(from, out var list))
            {
                graph[from] = list = new List<Tuple<int, double>>();
            }
            list.Add(Tuple.Create(to, weight));
        }
    }
}
