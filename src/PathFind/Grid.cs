using System.Collections.Generic;
using UnityEngine;

namespace PathFind
{
    /// <summary>What the path grid reads from the map it covers (array indices from 0).</summary>
    public interface IGridInfoProvider
    {
        int GetNodeCountX();
        int GetNodeCountY();
        float GetNodeDiameter();
        Vector3 GetNodeCenter(int x, int y);
        bool IsNodeBlocker(int x, int y);
        bool GetNodeCoordFromWorldPoint(Vector3 worldPosition, out int x, out int y);
    }

    /// <summary>One cell of the path grid with its A* costs.</summary>
    public class Node
    {
        public bool walkable;
        public Vector3 worldPosition;
        public int gridX;
        public int gridY;

        public int gCost;
        public int hCost;
        public Node parent;

        public Node(bool walkable, Vector3 worldPosition, int gridX, int gridY)
        {
            this.walkable = walkable;
            this.worldPosition = worldPosition;
            this.gridX = gridX;
            this.gridY = gridY;
        }

        public int fCost
        {
            get { return gCost + hCost; }
        }
    }

    /// <summary>
    /// The walkable nodes of a map, one per cell: blocked where the map's blocker data says so,
    /// and where box elements are registered later (UpdateNodeBlockInfo).
    /// </summary>
    public class Grid : MonoBehaviour
    {
        protected IGridInfoProvider mProvider;
        protected Node[,] mNodes;

        public int GridSizeX { get; private set; }
        public int GridSizeY { get; private set; }

        public void Init(IGridInfoProvider provider)
        {
            mProvider = provider;
            GridSizeX = provider.GetNodeCountX();
            GridSizeY = provider.GetNodeCountY();
            mNodes = new Node[GridSizeX, GridSizeY];
            for (int x = 0; x < GridSizeX; x++)
            {
                for (int y = 0; y < GridSizeY; y++)
                {
                    mNodes[x, y] = new Node(!provider.IsNodeBlocker(x, y), provider.GetNodeCenter(x, y), x, y);
                }
            }
        }

        /// <summary>Sets whether the node at array index (x, y) can be walked.</summary>
        public void UpdateNodeBlockInfo(int x, int y, bool walkable)
        {
            if (mNodes == null || x < 0 || y < 0 || x >= GridSizeX || y >= GridSizeY)
            {
                return;
            }
            mNodes[x, y].walkable = walkable;
        }

        public Node GetNode(int x, int y)
        {
            if (mNodes == null || x < 0 || y < 0 || x >= GridSizeX || y >= GridSizeY)
            {
                return null;
            }
            return mNodes[x, y];
        }

        public Node NodeFromWorldPoint(Vector3 worldPosition)
        {
            int x, y;
            if (mProvider == null || !mProvider.GetNodeCoordFromWorldPoint(worldPosition, out x, out y))
            {
                return null;
            }
            return GetNode(x, y);
        }

        /// <summary>
        /// The eight nodes around a node; a diagonal only when both nodes beside it are walkable,
        /// so paths never cut a blocked corner.
        /// </summary>
        public List<Node> GetNeighbours(Node node)
        {
            List<Node> neighbours = new List<Node>();
            for (int dx = -1; dx <= 1; dx++)
            {
                for (int dy = -1; dy <= 1; dy++)
                {
                    if (dx == 0 && dy == 0)
                    {
                        continue;
                    }
                    Node n = GetNode(node.gridX + dx, node.gridY + dy);
                    if (n == null)
                    {
                        continue;
                    }
                    if (dx != 0 && dy != 0)
                    {
                        Node side1 = GetNode(node.gridX + dx, node.gridY);
                        Node side2 = GetNode(node.gridX, node.gridY + dy);
                        if (side1 == null || side2 == null || !side1.walkable || !side2.walkable)
                        {
                            continue;
                        }
                    }
                    neighbours.Add(n);
                }
            }
            return neighbours;
        }
    }
}
