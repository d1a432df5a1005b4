/*
 * Finds grid paths with A* and answers path requests from a queue. Pathfinding uses the Grid on
 * its own GameObject, searches from the start node to the target node with octile costs, and
 * returns the turning points of the path as world positions. PathRequestManager stores requests
 * and, in each Update, answers those queued before that Update began. Each callback receives the
 * path, or an empty array, together with a success flag. Costs and parents are stored on the
 * shared Grid nodes, so each search overwrites them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PathFind
{
    /// <summary>A* search on the Grid of the same GameObject.</summary>
    public class Pathfinding : MonoBehaviour
    {
        protected Grid mGrid;

        public void Init()
        {
            mGrid = GetComponent<Grid>();
        }

        /// <summary>
        /// Waypoints (node centres, start node left out) from start to end, or null when the end
        /// is off the grid, blocked or out of reach. A blocked start node is left anyway.
        /// </summary>
        public Vector3[] FindPath(Vector3 startPos, Vector3 targetPos)
        {
            // The Grid is fetched on first use, so FindPath works even if Init was never called;
            // with no Grid present it returns null.
            if (mGrid == null)
            {
                Init();
            }
            if (mGrid == null)
            {
                return null;
            }
            Node startNode = mGrid.NodeFromWorldPoint(startPos);
            Node targetNode = mGrid.NodeFromWorldPoint(targetPos);
            if (startNode == null || targetNode == null || !targetNode.walkable)
            {
                return null;
            }
            // When start and target are in the same cell, the result is that cell's centre alone,
            // not an empty path.
            if (startNode == targetNode)
            {
                return new Vector3[] { targetNode.worldPosition };
            }

            // The open set is a plain list scanned for the lowest cost at every step, so each pick
            // is linear in its size; the hash set makes membership checks fast.
            List<Node> openSet = new List<Node>();
            HashSet<Node> openLookup = new HashSet<Node>();
            HashSet<Node> closedSet = new HashSet<Node>();
            // Only the start node is reset here. Other nodes keep values from earlier searches
            // until they are first opened, when inOpen is false and every field gets overwritten.
            startNode.gCost = 0;
            startNode.hCost = GetDistance(startNode, targetNode);
            startNode.parent = null;
            openSet.Add(startNode);
            openLookup.Add(startNode);

            while (openSet.Count > 0)
            {
                int best = 0;
                for (int i = 1; i < openSet.Count; i++)
                {
                    Node n = openSet[i];
                    // The lowest fCost wins; on a tie, the node with the smaller hCost (closer to
                    // the target) is taken.
                    if (n.fCost < openSet[best].fCost || (n.fCost == openSet[best].fCost && n.hCost < openSet[best].hCost))
                    {
                        best = i;
                    }
                }
                Node current = openSet[best];
                openSet.RemoveAt(best);
                openLookup.Remove(current);
                closedSet.Add(current);

                // The search ends when the target is taken from the open set, not when it is first
                // reached, so its cost is final by then.
                if (current == targetNode)
                {
                    return RetracePath(startNode, targetNode);
                }

                foreach (Node neighbour in mGrid.GetNeighbours(current))
                {
                    if (!neighbour.walkable || closedSet.Contains(neighbour))
                    {
                        continue;
                    }
                    // For example, from a node with gCost 20 a diagonal neighbour costs 34. It is
                    // updated if it has not been opened yet or if 34 beats its current gCost, and
                    // its parent becomes the current node.
                    int cost = current.gCost + GetDistance(current, neighbour);
                    bool inOpen = openLookup.Contains(neighbour);
                    if (!inOpen || cost < neighbour.gCost)
                    {
                        neighbour.gCost = cost;
                        neighbour.hCost = GetDistance(neighbour, targetNode);
                        neighbour.parent = current;
                        if (!inOpen)
                        {
                            openSet.Add(neighbour);
                            openLookup.Add(neighbour);
                        }
                    }
                }
            }
            return null;
        }

        protected Vector3[] RetracePath(Node startNode, Node endNode)
        {
            List<Node> nodes = new List<Node>();
            Node current = endNode;
            // Follows parent links back from the end node; the start node is left out because the
            // loop stops when it reaches it.
            while (current != startNode)
            {
                nodes.Add(current);
                current = current.parent;
            }
            nodes.Reverse();

            // Only the nodes where the direction changes, and the last one, are kept.
            List<Vector3> waypoints = new List<Vector3>();
            // dirX and dirY hold the step into the previous node, and a node is emitted where the
            // next step differs. For example, steps (1,0), (1,0), (1,1) emit the second node and
            // then the end.
            int dirX = 0, dirY = 0;
            Node prev = startNode;
            for (int i = 0; i < nodes.Count; i++)
            {
                int nx = nodes[i].gridX - prev.gridX;
                int ny = nodes[i].gridY - prev.gridY;
                if (i > 0 && (nx != dirX || ny != dirY))
                {
                    waypoints.Add(prev.worldPosition);
                }
                dirX = nx;
                dirY = ny;
                prev = nodes[i];
            }
            waypoints.Add(endNode.worldPosition);
            return waypoints.ToArray();
        }

        /// <summary>Octile distance: 10 a straight step, 14 a diagonal one.</summary>
        protected static int GetDistance(Node a, Node b)
        {
            // For example, dx 3 and dy 1 give 14*1 + 10*2 = 34, meaning one diagonal step and two
            // straight steps.
            int dx = Math.Abs(a.gridX - b.gridX);
            int dy = Math.Abs(a.gridY - b.gridY);
            return dx > dy ? 14 * dy + 10 * (dx - dy) : 14 * dx + 10 * (dy - dx);
        }
    }

    /// <summary>Queues path requests and answers them in order on the next frame.</summary>
    public class PathRequestManager : MonoBehaviour
    {
        protected struct PathRequest
        {
            public Vector3 pathStart;
            public Vector3 pathEnd;
            public Action<Vector3[], bool> callback;
        }

        /// <summary>
        /// Requests wait here until this component's next Update.
        /// </summary>
        protected Queue<PathRequest> mRequests = new Queue<PathRequest>();
        protected Pathfinding mPathfinding;

        public void Init()
        {
            mPathfinding = GetComponent<Pathfinding>();
        }

        public void RequestPath(Vector3 pathStart, Vector3 pathEnd, Action<Vector3[], bool> callback)
        {
            PathRequest request = new PathRequest();
            request.pathStart = pathStart;
            request.pathEnd = pathEnd;
            request.callback = callback;
            mRequests.Enqueue(request);
        }

        void Update()
        {
            // The lookup is retried each frame until it succeeds, so Init is optional as long as a
            // Pathfinding component sits on the same GameObject.
            if (mPathfinding == null)
            {
                mPathfinding = GetComponent<Pathfinding>();
                if (mPathfinding == null)
                {
                    return;
                }
            }
            // The count is read first, so any request queued by a callback during this loop waits
            // for the next Update.
            int count = mRequests.Count;
            for (int i = 0; i < count; i++)
            {
                PathRequest request = mRequests.Dequeue();
                Vector3[] path = mPathfinding.FindPath(request.pathStart, request.pathEnd);
                if (request.callback != null)
                {
                    // A failed search is reported as an empty array with false, so callbacks never
                    // receive null.
                    request.callback(path ?? new Vector3[0], path != null);
                }
            }
        }
    }
}
