using UnityEngine;
using Xunit;

// Jobs 5-6: the castle grid that placement and walking both read (no scene needed).
public class CastleRulesTests
{
    [Fact]
    public void WorldPositionsAndIndicesMapBackToTheSameTile()
    {
        for (int y = 0; y < Castle.floors; y++)
            for (int x = 0; x < Castle.spaces; x++)
            {
                Coords c = new Coords(x, y);
                Assert.Equal(c, Castle.GetCoords(Castle.GetWallCenter(c)));
                Assert.Equal(c, Castle.GetCoords(Castle.GetFloorCenter(c) + new Vector3(0, 0.1f, 0)));
                Assert.Equal(c, Castle.GetCoords(Castle.GetIndex(c)));
            }
        Assert.Equal(23, Castle.GetIndex(new Coords(3, 2)));
        // a one-tile step is one tile in the world
        Assert.Equal(Castle.GetWallCenter(3, 2) - Castle.GetWallCenter(2, 2), new Coords(1, 0).ToVector3());
    }

    [Fact]
    public void TilesOutsideTheGridAreOutOfBounds()
    {
        Assert.True(Castle.IsInBounds(new Coords(9, Castle.floors - 1)));
        Assert.False(Castle.IsInBounds(new Coords(-1, 0)));
        Assert.False(Castle.IsInBounds(new Coords(Castle.spaces, 0)));
        Assert.False(Castle.IsInBounds(new Coords(0, Castle.floors)));
    }

    [Fact]
    public void ACastleTallerThanTheLevelBeforeMapsTheSectionsOfEveryFloor()
    {
        Castle.floors = 5;   // left by a smaller level
        CastleFixture.Build();
        Assert.Empty(Host.Exceptions);
        Assert.Equal(1, Castle.GetSection(new Coords(8, 0)));   // right of the wall at (7,0)
        Assert.Equal(0, Castle.GetSection(new Coords(8, 8)));
    }
}
