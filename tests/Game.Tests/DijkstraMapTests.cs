using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Job 5: the distance maps that heroes walk by, over the neighbours that Castle.Refresh finds.
public class DijkstraMapTests
{
    const int B = (int)Tile.Basic, G = (int)Tile.Gap, L = (int)Tile.Ladder, T = (int)Tile.LadderTop;

    // Rows of 10 tiles, floor 0 first; the floors not given stay empty (outside the castle).
    static DijkstraMap MapOver(params int[][] rows)
    {
        Host.Reset();
        Host.BuildScene(() =>
        {
            GameObject go = new GameObject("Castle");
            Castle castle = go.AddComponent<Castle>();
            castle.tilesp = new int[Castle.countTiles];
            for (int y = 0; y < rows.Length; y++)
                rows[y].CopyTo(castle.tilesp, y * Castle.spaces);
            Castle.Refresh();
            go.SetActive(false); // no Awake: the mesh is not needed
        });
        DijkstraMap map = new DijkstraMap();
        map.Initialize();
        return map;
    }

    static ushort At(int x, int y) { return Castle.GetIndex(new Coords(x, y)); }

    [Fact]
    public void DistancesCountStepsAndGapsAreJumped()
    {
        DijkstraMap map = MapOver(new[] { 0, 0, B, B, G, B, B, B, 0, 0 });
        map.Process(new List<ushort> { At(2, 0) });
        Assert.Equal(0, map.GetDistance(At(2, 0)));
        Assert.Equal(1, map.GetDistance(At(3, 0)));
        Assert.Equal(2, map.GetDistance(At(5, 0))); // jumped over the gap
        Assert.Equal(4, map.GetDistance(At(7, 0)));
    }

    [Fact]
    public void EachTileBelongsToItsNearestGoalAndLaddersJoinFloors()
    {
        DijkstraMap map = MapOver(new[] { 0, 0, B, B, B, B, L, B, 0, 0 },
                                  new[] { B, B, B, B, B, B, T, B, B, B });
        map.Process(new List<ushort> { At(2, 0), At(7, 0) });
        Assert.Equal(0, map.GetGoal(At(3, 0)));
        Assert.Equal(1, map.GetGoal(At(6, 0)));
        Assert.Equal(1, map.GetGoal(At(9, 1))); // up the ladder at x = 6
        Assert.Equal(5, map.GetDistance(At(9, 1)));
    }

    [Fact]
    public void UnreachableTilesKeepNoGoal()
    {
        DijkstraMap map = MapOver(new[] { 0, 0, B, B, B, B, B, B, 0, 0 },
                                  new int[10],
                                  new[] { B, B, B, B, B, B, B, B, B, B });
        map.Process(new List<ushort> { At(2, 0) });
        Assert.Equal(999, map.GetGoal(At(5, 2)));
        Assert.Equal(1000, map.GetDistance(At(5, 2)));
        Assert.Equal(999, map.GetGoal(At(0, 0))); // outside the castle walls
    }
}
