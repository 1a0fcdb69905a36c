/*
 * Tests trap placement along the full drag path. Night builds a castle with four trap prefabs on
 * the floor, ceiling and wall layers, puts them on the shelf and sets 1000 screams, and
 * f.DragToTile then drags a shelf icon onto a tile. The outcome is read from
 * Construct.placementResult, from Castle.GetConstruct on each layer, from Game.screams and from
 * the tutorial nag. Taps on traps already placed go through simulated touches and Host frames.
 */
using UnityEngine;
using Xunit;

// Job 6: traps dragged from the shelf onto the castle, the placement rules, removal.
public class PlacementTests
{
    /// <summary>
    /// If no traps are passed in, all four prefab types go on the shelf.
    /// </summary>
    static CastleFixture Night(params TrapType[] shelf)
    {
        // Spikes and TrapDoor take the floor layer, AcidDripper the ceiling and Crossbow the wall,
        // and the layer decides which drags collide on one tile.
        CastleFixture f = CastleFixture.Build(8, p =>
        {
            p.TrapPrefab(TrapType.Spikes, VerticalPlacement.floor);
            p.TrapPrefab(TrapType.AcidDripper, VerticalPlacement.ceiling);
            p.TrapPrefab(TrapType.Crossbow, VerticalPlacement.wall);
            p.TrapPrefab(TrapType.TrapDoor, VerticalPlacement.floor, go => { go.AddComponent<Attackable>(); go.AddComponent<TrapDoor>(); });
        });
        f.ShelveForNight(shelf.Length > 0 ? shelf : new[] { TrapType.Spikes, TrapType.AcidDripper, TrapType.Crossbow, TrapType.TrapDoor });
        // 1000 screams keep cost out of the outcome unless a test lowers them.
        Game.screams = 1000;
        return f;
    }

    [Fact]
    public void TrapDraggedFromShelfIsPlacedAndPaidFor()
    {
        CastleFixture f = Night();
        f.DragToTile(TrapType.Spikes, new Coords(4, 0));

        Construct placed = Castle.GetConstruct(new Coords(4, 0), VerticalPlacement.floor);
        Assert.NotNull((object)placed);
        // Unity appends (Clone) on each instantiation, and the placed trap has been copied twice.
        Assert.Equal("Spikes(Clone)(Clone)", placed.name);
        Assert.Equal(Construct.PlacementResult.success, Construct.placementResult);
        // The price is taken once, on success, and afterwards no icon is left selected.
        Assert.Equal(1000 - TrapMeta.costScreams[(int)TrapType.Spikes], Game.screams);
        Assert.False(SelectedTrapIcon.AnySelected());
        Assert.Empty(Host.Exceptions);
    }

    /// <summary>
    /// Each row names a tile the trap is refused on, the result that refusal must set, and text the
    /// tutorial label must then contain.
    /// </summary>
    [Theory]
    [InlineData(TrapType.Spikes, 6, 0, Construct.PlacementResult.door, "门前")]
    [InlineData(TrapType.Spikes, 3, 0, Construct.PlacementResult.ladder, "梯子")]
    [InlineData(TrapType.Spikes, 3, 1, Construct.PlacementResult.ladder, "梯子")]
    [InlineData(TrapType.Spikes, 5, 1, Construct.PlacementResult.gap, "擦亮")]
    [InlineData(TrapType.Spikes, 4, 2, Construct.PlacementResult.scream, "椅子")]
    [InlineData(TrapType.Spikes, 0, 0, Construct.PlacementResult.outside, "城堡里")]
    [InlineData(TrapType.Spikes, 4, 3, Construct.PlacementResult.outside, "城堡里")]
    [InlineData(TrapType.Crossbow, 8, 1, Construct.PlacementResult.window, "窗户")]
    [InlineData(TrapType.AcidDripper, 5, 0, Construct.PlacementResult.gap, "擦亮")]
    [InlineData(TrapType.TrapDoor, 4, 0, Construct.PlacementResult.trapDoor, "活板门")]
    public void RefusedSpotGivesItsResultAndTheNag(TrapType type, int x, int y, Construct.PlacementResult result, string nag)
    {
        CastleFixture f = Night();
        Coords at = new Coords(x, y);
        Construct before = Castle.GetConstruct(at);
        f.DragToTile(type, at);

        Assert.Equal(result, Construct.placementResult);
        // The tile keeps whatever it held before, which may be nothing, screams stay at 1000, and
        // nothing is thrown.
        Assert.True(Castle.GetConstruct(at) == before);
        Assert.Equal(1000, Game.screams);
        Assert.Contains(nag, f.tutorial.label.text);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void OccupiedLayerRefusesButOtherLayersTake()
    {
        CastleFixture f = Night();
        f.DragToTile(TrapType.Spikes, new Coords(2, 1));
        // Waiting out the Spikes cooldown first makes the second refusal come from the occupied
        // floor layer (result trap), not from the cooldown.
        Host.RunFor(TrapMeta.cooldowns[(int)TrapType.Spikes] + 0.1f);
        f.DragToTile(TrapType.Spikes, new Coords(2, 1));
        Assert.Equal(Construct.PlacementResult.trap, Construct.placementResult);

        // The ceiling and wall layers of the same tile are separate, so the dripper and the
        // crossbow both succeed.
        f.DragToTile(TrapType.AcidDripper, new Coords(2, 1));
        Assert.Equal(Construct.PlacementResult.success, Construct.placementResult);
        f.DragToTile(TrapType.Crossbow, new Coords(2, 1));
        Assert.Equal(Construct.PlacementResult.success, Construct.placementResult);
        Assert.Contains("Dripper", Castle.GetConstruct(new Coords(2, 1), VerticalPlacement.ceiling).name);
        Assert.Contains("Crossbow", Castle.GetConstruct(new Coords(2, 1), VerticalPlacement.wall).name);
    }

    [Fact]
    public void IconWithoutScreamsOrOnCooldownLiftsNothing()
    {
        CastleFixture f = Night();
        // With one scream less than the cost, the icon lifts nothing and no screams are spent.
        Game.screams = TrapMeta.costScreams[(int)TrapType.Spikes] - 1;
        f.DragToTile(TrapType.Spikes, new Coords(4, 0));
        Assert.False(Castle.GetConstruct(new Coords(4, 0)));
        Assert.Equal(TrapMeta.costScreams[(int)TrapType.Spikes] - 1, Game.screams);

        Game.screams = 1000;
        f.DragToTile(TrapType.Spikes, new Coords(4, 0));
        f.DragToTile(TrapType.Spikes, new Coords(2, 0)); // still cooling down
        Assert.False(Castle.GetConstruct(new Coords(2, 0)));
        // After the cooldown plus 0.1 s, the same icon places again.
        Host.RunFor(TrapMeta.cooldowns[(int)TrapType.Spikes] + 0.1f);
        f.DragToTile(TrapType.Spikes, new Coords(2, 0));
        Assert.True(Castle.GetConstruct(new Coords(2, 0)));
    }

    [Fact]
    public void DragBackOntoTheShelfCancels()
    {
        CastleFixture f = Night();
        DragIcon icon = f.trapShelf.GetTrap(TrapType.Spikes);
        // The drag is acted out step by step: a touch begins on the shelf, the icon is pressed,
        // and the touch moves over (4,0), where the trap is lifted.
        CastleFixture.Touch(f.ShelfPoint, TouchPhase.Began);
        Host.Step();
        Host.SendMessageTo(icon.gameObject, "OnPress", true);
        CastleFixture.Touch(f.ScreenAt(new Coords(4, 0)));
        Host.Run(2);
        Assert.True(Construct.IsLifted(GameObject.Find("Spikes(Clone)(Clone)")));
        // Moving back over the shelf and releasing cancels: the lifted copy is destroyed,
        // placementResult stays none and nothing is paid.
        CastleFixture.Touch(f.ShelfPoint);
        Host.Run(2);
        CastleFixture.NoTouch();
        Host.Run(2);

        Assert.Null(GameObject.Find("Spikes(Clone)(Clone)"));
        Assert.Equal(Construct.PlacementResult.none, Construct.placementResult);
        Assert.Equal(1000, Game.screams);
    }

    [Fact]
    public void OpenGarbageCanThrowsAwayTheTappedTrapForOneScream()
    {
        CastleFixture f = Night();
        f.DragToTile(TrapType.Spikes, new Coords(4, 0));
        Control.control.cameraAndPickingEnabled = true; // as in a night
        // A click opens the garbage can, which makes the next tap on a trap a removal.
        Host.SendMessageTo(f.garbageCan.gameObject, "OnClick");
        Assert.True(f.garbageCan.open);

        // A touch begins on the trap's tile for one frame, then it ends and two frames run so the
        // tap resolves.
        CastleFixture.Touch(f.ScreenAt(new Coords(4, 0)), TouchPhase.Began);
        Host.Step();
        CastleFixture.NoTouch();
        Host.Run(2);

        // The trap is gone, exactly one ScreamPickup is dropped and the can closes again.
        Assert.False(Castle.GetConstruct(new Coords(4, 0)));
        Assert.Null(GameObject.Find("Spikes(Clone)(Clone)"));
        Assert.Single(GameObject.FindGameObjectsWithTag("ScreamPickup"));
        Assert.False(f.garbageCan.open);
    }

    [Fact]
    public void TapWithTheCanClosedRunsTheTrapsOwnAction()
    {
        CastleFixture f = Night();
        f.DragToTile(TrapType.Spikes, new Coords(4, 0));
        Control.control.cameraAndPickingEnabled = true;
        int taps = 0;
        // The trap's own tap action is replaced by a counter.
        Castle.GetConstruct(new Coords(4, 0)).GetComponent<Pickable>().onTapReleaseDelegate = () => taps++;

        CastleFixture.Touch(f.ScreenAt(new Coords(4, 0)), TouchPhase.Began);
        Host.Step();
        CastleFixture.NoTouch();
        Host.Run(2);

        // With the can closed, one tap runs the action once and the trap stays.
        Assert.Equal(1, taps);
        Assert.True(Castle.GetConstruct(new Coords(4, 0)));
    }
}
