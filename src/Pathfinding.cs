/*
 * Builds a fixed walkability grid once in Awake and answers path queries on it through a static
 * entry point. CreateGrid samples each cell with an overlap circle, so paths reflect only the
 * colliders present at Awake. RequestPath forwards to the instance, which maps both points to
 * nodes and searches with eight-way moves costed by GetDistance. It then follows parent links back
 * to turn the result into world positions.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A grid of Node over gridWorldSize around this object; a node is walkable where no collider on
/// unwalkableMask overlaps it. RequestPath runs A* over it for the Pathfinders.
/// </summary>
public class Pathfinding : MonoBehaviour
{
    public LayerMask unwalkableMask;
    public Vector2 gridWorldSize;
    public float nodeRadius = 0.5f;

    /// <summary>
    /// Set in Awake: RequestPath before any Awake fails on a null instance, and with two
    /// Pathfinding objects the last one to wake answers all queries.
    /// </summary>
    static Pathfinding instance;
    Node[,] grid;
    int gridSizeX, gridSizeY;

    void Awake()
    {
        instance = this;
        CreateGrid();
    }

    void CreateGrid()
    {
        float nodeDiameter = nodeRadius * 2;
        // With gridWorldSize (52, 14) and nodeRadius 0.5 the grid is 52 by 14 nodes, each one unit
        // wide.
        gridSizeX = Mathf.RoundToInt(gridWorldSize.x / nodeDiameter);
        gridSizeY = Mathf.RoundToInt(gridWorldSize.y / nodeDiameter);
        grid = new Node[gridSizeX, gridSizeY];
        Vector2 bottomLeft = (Vector2)transform.position - gridWorldSize / 2;

        for (int x = 0; x < gridSizeX; x++)
        {
            for (int y = 0; y < gridSizeY; y++)
            {
                // With unit nodes, node x is centred at bottomLeft.x + x + 0.5, half a node in
                // from the edge.
                Vector2 worldPoint = bottomLeft + new Vector2(x * nodeDiameter + nodeRadius, y * nodeDiameter + nodeRadius);
                bool walkable = Physics2D.OverlapCircle(worldPoint, nodeRadius, unwalkableMask) == null;
                grid[x, y] = new Node(walkable, worldPoint, x, y);
            }
        }
    }

    Node NodeFromWorldPoint(Vector2 worldPosition)
    {
        Vector2 local = worldPosition - (Vector2)transform.position;
        // Example: local.x = -15 on a 52-wide grid gives floor((-15/52 + 0.5) × 52) = 11. Points
        // outside clamp to the edge: local.x = 26 gives 52, which the Min below turns into 51.
        int x = Mathf.FloorToInt(Mathf.Clamp01(local.x / gridWorldSize.x + 0.5f) * gridSizeX);
        int y = Mathf.FloorToInt(Mathf.Clamp01(local.y / gridWorldSize.y + 0.5f) * gridSizeY);
        return grid[Mathf.Min(x, gridSizeX - 1), Mathf.Min(y, gridSizeY - 1)];
    }

    /// <summary>
    /// The world positions to walk from start to target, ending on target itself; empty when
    /// target's node is unwalkable or cannot be reached.
    /// </summary>
    public static Vector2[] RequestPath(Vector2 start, Vector2 target)
    {
        return instance.FindPath(start, target);
    }

    Vector2[] FindPath(Vector2 start, Vector2 target)
    {
        Node startNode = NodeFromWorldPoint(start);
        Node targetNode = NodeFromWorldPoint(target);
        // Only the target is checked; an unwalkable start is still expanded from.
        if (!targetNode.walkable)
        {
            return new Vector2[0];
        }

        Heap<Node> openSet = new Heap<Node>(gridSizeX * gridSizeY);
        HashSet<Node> closedSet = new HashSet<Node>();
        // Only the start's costs are reset; other nodes keep gCost from earlier searches, which is
        // harmless because a node not in the open set is always overwritten by the !inOpenSet test
        // below.
        startNode.gCost = 0;
        startNode.parent = null;
        openSet.Add(startNode);

        while (openSet.Count > 0)
        {
            Node currentNode = openSet.RemoveFirst();
            closedSet.Add(currentNode);

            if (currentNode == targetNode)
            {
                return RetracePath(startNode, targetNode, target);
            }

            foreach (Node neighbour in GetNeighbours(currentNode))
            {
                if (!neighbour.walkable || closedSet.Contains(neighbour))
                {
                    continue;
                }

                int newCost = currentNode.gCost + GetDistance(currentNode, neighbour);
                bool inOpenSet = openSet.Contains(neighbour);
                if (newCost < neighbour.gCost || !inOpenSet)
                {
                    neighbour.gCost = newCost;
                    neighbour.hCost = GetDistance(neighbour, targetNode);
                    neighbour.parent = currentNode;

                    if (!inOpenSet)
                        openSet.Add(neighbour);
                    else
                        openSet.UpdateItem(neighbour);
                }
            }
        }

        return new Vector2[0];
    }

    Vector2[] RetracePath(Node startNode, Node endNode, Vector2 target)
    {
        // The exact target point replaces the target node's centre, and the loop stops before the
        // start node, leaving its centre out; when start and target share a node the path is just
        // [target].
        List<Vector2> path = new List<Vector2> { target };
        for (Node node = endNode.parent; node != null && node != startNode; node = node.parent)
        {
            path.Add(node.worldPosition);
        }
        path.Reverse();
        return path.ToArray();
    }

    List<Node> GetNeighbours(Node node)
    {
        List<Node> neighbours = new List<Node>();
        for (int x = -1; x <= 1; x++)
        {
            for (int y = -1; y <= 1; y++)
            {
                int checkX = node.gridX + x;
                int checkY = node.gridY + y;
                if ((x != 0 || y != 0) && checkX >= 0 && checkX < gridSizeX && checkY >= 0 && checkY < gridSizeY)
                {
                    neighbours.Add(grid[checkX, checkY]);
                }
            }
        }
        return neighbours;
    }

    /// <summary>
    /// 10 per straight step and 14 per diagonal one.
    /// </summary>
    int GetDistance(Node a, Node b)
    {
        int dstX = Mathf.Abs(a.gridX - b.gridX);
        int dstY = Mathf.Abs(a.gridY - b.gridY);
        // Example: 3 columns and 1 row apart gives 14 × 1 + 10 × 2 = 34.
        return dstX > dstY ? 14 * dstY + 10 * (dstX - dstY) : 14 * dstX + 10 * (dstY - dstX);
    }
}
