/*
 * Checks A* paths on the loaded level, the node heap's removal order and the weighted randomizer's
 * spread.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PathTests
{
    [Fact]
    public void AStarGoesAroundTheRoomsWallsAndFindsNothingIntoTheClosedRoom()
    {
        Game.Start();
        var path = Pathfinding.RequestPath(new Vector2(2, 0), new Vector2(21, 0));

        // The path ends at the goal and never enters the closed room's box. Steps before the goal
        // are under 1.5 long, which allows diagonals of about 1.41.
        Assert.Equal(new Vector2(21, 0), path[^1]);
        Assert.DoesNotContain(path, p => p.x > 3.5f && p.x < 20.5f && Mathf.Abs(p.y) < 6);
        var nodes = path[..^1];
        Assert.All(nodes.Skip(1).Zip(nodes), step => Assert.True((step.First - step.Second).magnitude < 1.5f));
        // Walls and barriers close the room as the grid is made.
        Assert.Empty(Pathfinding.RequestPath(new Vector2(2, 0), new Vector2(12, 0)));
    }

    [Fact]
    public void TheHeapGivesNodesByFCostWithHCostBreakingTies()
    {
        var heap = new Heap<Node>(4);
        var nodes = new[] { (5, 5), (4, 2), (1, 5), (3, 3) }
            .Select(c => new Node(true, Vector2.zero, 0, 0) { gCost = c.Item1, hCost = c.Item2 }).ToArray();
        foreach (var node in nodes) heap.Add(node);

        // F cost is g plus h, giving 10, 6, 6 and 6. Node 0 leaves last, and the three 6s leave in
        // order of h cost: 2, 3, 5.
        Assert.Equal(new[] { nodes[1], nodes[3], nodes[2], nodes[0] }, nodes.Select(_ => heap.RemoveFirst()));
        Assert.Equal(0, heap.Count);
    }

    [Fact]
    public void TheWeightedRandomizerKeepsToTheWeights()
    {
        var picker = WeightedRandomizer.From(new Dictionary<string, int> { ["a"] = 1, ["b"] = 3 });

        // b has 3 of 4 weight, so about 3000 of 4000 picks, give or take 200.
        Assert.InRange(Enumerable.Range(0, 4000).Count(_ => picker.TakeOne() == "b"), 2800, 3200);
    }
}
