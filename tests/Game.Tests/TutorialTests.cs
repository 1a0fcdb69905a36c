/*
 * Drives the tutorial through player actions on a built castle fixture and checks the label text
 * that follows, along with placed constructs, scream counts, game and Evilstein states and logged
 * exceptions. Helpers build a first-night castle and simulate a dialogue tap. Each test sets a
 * tutorial part, advances the host clock so that part's UI appears, acts, steps once, then
 * asserts.
 */
using UnityEngine;
using Xunit;

// Job 10: the tutorial's steps, driven by what the player does.
public class TutorialTests
{
    /// <summary>
    /// Simulates one tap: a touch begins at screen point (480, 320) and one step lets it register,
    /// then the touch is cleared and a second step lets the release be seen.
    /// </summary>
    static void TapDialogue()
    {
        CastleFixture.Touch(new Vector3(480, 320, 0), TouchPhase.Began);
        Host.Step();
        CastleFixture.NoTouch();
        Host.Step();
    }

    /// <summary>
    /// Builds a stage-0 castle with spikes as a floor trap, a crossbow as a wall trap and a
    /// SceneMeta object, runs HeroTests.PrincessAtMachine on it, then calls Begin2.
    /// </summary>
    static CastleFixture FirstNight()
    {
        CastleFixture f = CastleFixture.Build(0, p =>
        {
            p.TrapPrefab(TrapType.Spikes, VerticalPlacement.floor);
            p.TrapPrefab(TrapType.Crossbow, VerticalPlacement.wall);
            p.game.sceneMeta = CastleFixture.Add<SceneMeta>("SceneMeta");
        });
        HeroTests.PrincessAtMachine(f);
        f.game.Begin2();   // the castle is in: the night's own screams
        return f;
    }

    [Fact]
    public void FirstNightPlacesSpikesWhereTold()
    {
        CastleFixture f = FirstNight();
        f.tutorial.SetPart(Tutorial.Part.p1o4b); // "pick up the spikes": the shelf comes up
        // Waiting 2.5 seconds gives the shelf time to come up before any drag is tried.
        Host.RunFor(2.5f);

        f.DragToTile(TrapType.Spikes, new Coords(4, 0));
        Host.Step();

        Assert.True(Castle.GetConstruct(new Coords(4, 0)));
        Assert.Contains("点击或拖拽", f.tutorial.label.text); // p1o6: "well done, place another"

        Host.RunFor(TrapMeta.cooldowns[(int)TrapType.Spikes]);   // the icon's cooldown
        f.DragToTile(TrapType.Spikes, new Coords(5, 0));   // paid from what is left: accrual is still locked
        Host.Step();
        Assert.True(Castle.GetConstruct(new Coords(5, 0)));
        Assert.Contains("尖叫", f.tutorial.label.text);     // p1o7a: the scream machine
        Assert.Equal(0, Game.screams);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void RefusedSpotOpensCorrectionThenGoesBack()
    {
        CastleFixture f = FirstNight();
        f.tutorial.SetPart(Tutorial.Part.p1o4b);
        Host.RunFor(2.5f);

        f.DragToTile(TrapType.Spikes, new Coords(6, 0)); // the door
        Host.Step();
        Assert.Contains("门前", f.tutorial.label.text);

        // Dismissing the correction and stepping once more returns to the earlier spikes part, so
        // a second drag to a legal tile succeeds.
        TapDialogue();
        Host.Step();
        Assert.Contains("地刺", f.tutorial.label.text); // back at "pick up the spikes"
        f.DragToTile(TrapType.Spikes, new Coords(4, 0));
        Host.Step();
        Assert.Contains("点击或拖拽", f.tutorial.label.text);
    }

    [Fact]
    public void StoryInterludeEndsOnTapAndOpensTheShop()
    {
        CastleFixture f = CastleFixture.Build(15);
        f.game.state = Game.State.story;
        f.tutorial.SetPart(Tutorial.Part.p16obegin); // as Game.Start does at stage 15
        Host.Run(3);
        Assert.Contains("更高的塔", f.tutorial.label.text);

        TapDialogue();

        Assert.Equal(Game.State.toShop, f.game.state);
        Assert.Equal(Evilstein.State.trapShelfButtonPush, f.game.evilstein.state);
    }

    [Fact]
    public void SparkMinionRefusedForTooManySparksGetsItsNag()
    {
        CastleFixture f = CastleFixture.Build(8, p => p.protos.sparkMinionV = TrapsAtWorkTests.MinionPrefab(TrapType.SparkMinion,
            Minion.Type.spark, new[] { "settle", "run", "walk", "idle", "alert", "attack", "land", "fall" }).transform);
        // Six existing objects tagged SparkMinion reach the limit, and 1000 screams rule out cost
        // as the reason for refusal, which the unchanged count after the drag confirms.
        for (int i = 0; i < 6; i++) CastleFixture.New("Spark" + i, null, "SparkMinion");
        f.ShelveForNight(TrapType.SparkMinion);
        Game.screams = 1000;

        f.DragToTile(TrapType.SparkMinion, new Coords(4, 0));
        Host.Step();

        Assert.Equal(Construct.PlacementResult.sparkMinionMax, Construct.placementResult);
        Assert.Equal(1000, Game.screams);
        Assert.Contains("光电恶魔", f.tutorial.label.text);
        Assert.Empty(Host.Exceptions);
    }
}
