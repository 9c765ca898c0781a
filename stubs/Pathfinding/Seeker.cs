// Small working replacement for the A* pathfinding add-on (namespace Pathfinding): Seeker, Path and
// OnPathDelegate, only what the enemies call. StartPath runs A* at once over a grid of square nodes
// a quarter of a unit wide, laid over the area round start and end; a node is blocked where a
// collider on the Colliders layer covers it; each node has eight neighbours, and a diagonal step
// may not cut a blocked corner.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public delegate void OnPathDelegate(Path p);

    public class Path
    {
        // True when the end can't be reached; vectorPath then stays empty.
        public bool error;

        // World points from start to end.
        public List<Vector3> vectorPath = new List<Vector3>();
    }

    public class Seeker : MonoBehaviour
    {
        private const float NodeSize = 0.25f;
        private const float Margin = 5f;
        private bool searching;

        // True when no search is running.
        public bool IsDone() => !searching;

        // The search ends before this returns; the callback gets the path at once.
        public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback)
        {
            searching = true;
            Path path = new Grid(start, end).Search();
            searching = false;
            callback?.Invoke(path);
            return path;
        }

        private sealed class Grid
        {
            private readonly Vector2 start;
            private readonly Vector2 end;
            private readonly Vector2 origin;
            private readonly int width;
            private readonly int height;
            private readonly int mask = LayerMask.GetMask("Colliders");
            private readonly Dictionary<int, bool> blocked = new Dictionary<int, bool>();

            internal Grid(Vector2 start, Vector2 end)
            {
                this.start = start;
                this.end = end;
                origin = new Vector2(Math.Min(start.x, end.x) - Margin, Math.Min(start.y, end.y) - Margin);
                width = (int)Math.Ceiling((Math.Abs(start.x - end.x) + 2 * Margin) / NodeSize);
                height = (int)Math.Ceiling((Math.Abs(start.y - end.y) + 2 * Margin) / NodeSize);
            }

            private int NodeAt(Vector2 p) => (int)((p.x - origin.x) / NodeSize) + (int)((p.y - origin.y) / NodeSize) * width;
            private Vector2 Center(int node) => origin + new Vector2(node % width + 0.5f, node / width + 0.5f) * NodeSize;

            private bool Blocked(int node)
            {
                if (!blocked.TryGetValue(node, out bool value))
                {
                    value = Physics2D.OverlapCircleAll(Center(node), NodeSize / 2f, mask).Length > 0;
                    blocked[node] = value;
                }
                return value;
            }

            // Octile distance: the cost of the cheapest free path between two nodes.
            private float Estimate(int a, int b)
            {
                int dx = Math.Abs(a % width - b % width);
                int dy = Math.Abs(a / width - b / width);
                return Math.Max(dx, dy) + (float)(Math.Sqrt(2) - 1) * Math.Min(dx, dy);
            }

            internal Path Search()
            {
                Path path = new Path();
                int first = NodeAt(start);
                int goal = NodeAt(end);
                Dictionary<int, float> cost = new Dictionary<int, float> { [first] = 0f };
                Dictionary<int, int> cameFrom = new Dictionary<int, int>();
                PriorityQueue<int, float> open = new PriorityQueue<int, float>();
                open.Enqueue(first, Estimate(first, goal));
                while (!Blocked(goal) && open.TryDequeue(out int node, out float _))
                {
                    if (node == goal)
                    {
                        List<Vector3> points = new List<Vector3> { end };
                        for (int n = cameFrom.GetValueOrDefault(goal, first); n != first; n = cameFrom[n])
                        {
                            points.Add(Center(n));
                        }
                        points.Add(start);
                        points.Reverse();
                        path.vectorPath = points;
                        return path;
                    }
                    int x = node % width;
                    int y = node / width;
                    for (int dx = -1; dx <= 1; dx++)
                    {
                        for (int dy = -1; dy <= 1; dy++)
                        {
                            int nx = x + dx;
                            int ny = y + dy;
                            if ((dx == 0 && dy == 0) || nx < 0 || ny < 0 || nx >= width || ny >= height)
                            {
                                continue;
                            }
                            int next = nx + ny * width;
                            if (Blocked(next) || (dx != 0 && dy != 0 && (Blocked(nx + y * width) || Blocked(x + ny * width))))
                            {
                                continue;
                            }
                            float step = cost[node] + (dx != 0 && dy != 0 ? (float)Math.Sqrt(2) : 1f);
                            if (step < cost.GetValueOrDefault(next, float.MaxValue))
                            {
                                cost[next] = step;
                                cameFrom[next] = node;
                                open.Enqueue(next, step + Estimate(next, goal));
                            }
                        }
                    }
                }
                path.error = true;
                return path;
            }
        }
    }
}
