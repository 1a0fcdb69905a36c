/*
 * Builds the princess and a hero the way the game scene and the spawner would, then checks the
 * navigation maps and the princess being grabbed and dropped. The helpers PrincessAtMachine and
 * Hero are shared with the other test classes. PrincessAtMachine must follow CastleFixture.Build,
 * because it reads the fixture's game and scream machine. Positions are castle tile Coords turned
 * into floor centers by Castle.GetFloorCenter.
 */
using UnityEngine;
using Xunit;

// Job 5: heroes walk by the navigation maps, grab the princess and carry her off.
public class HeroTests
{
    // The princess as the Game scene holds her (a Goal of type princess), returned to the scream
    // machine as LoadCastle does, with the navigation maps set up.
    public static Princess PrincessAtMachine(CastleFixture f)
    {
        Princess p = null;
        Host.BuildScene(() =>
        {
            GameObject go = CastleFixture.New("Princess");
            go.AddComponent<Rigidbody>();
            go.AddComponent<Goal>().type = Goal.Type.princess;
            p = go.AddComponent<Princess>();
            // The game holds the princess from inside the scene build, before InitializeAI runs.
            f.game.princess = p;
        });
        // InitializeAI is called only after the build, once the princess and her Goal exist.
        Game.InitializeAI();
        p.screamMachine = f.screamMachine;
        // Her machine animation is added to the scream machine's own object.
        p.machine = f.screamMachine.gameObject.AddComponent<Animation>();
        p.ReturnToMachine();
        Host.Step();
        return p;
    }

    // A hero as SpawnController makes one from its prototype: Character with its parts.
    public static Character Hero(Coords at, float health = 100)
    {
        Character c = null;
        Host.BuildScene(() =>
        {
            // The 18 sound sets are made only once and kept on Audio.audioIns, so every later hero
            // reuses them; 18 is also the size NightTests gives CharProtos.protos.
            if (Audio.audioIns.characterSubs == null)
            {
                // The Audio object's per-hero-type sound sets.
                Audio.audioIns.characterSubs = new CharacterAudioSub[18];
                for (int i = 0; i < 18; i++)
                    Audio.audioIns.characterSubs[i] = CastleFixture.Add<CharacterAudioSub>("Sounds" + i, Audio.audioIns.transform);
            }
            GameObject go = CastleFixture.New("Hero");
            go.layer = 10;
            Animation anim = go.AddComponent<Animation>();
            for (int i = 0; i < 12; i++) anim.AddClip(new AnimationClip { wrapMode = WrapMode.Loop }, "clip" + i);   // run, attack and the rest loop
            Rigidbody body = go.AddComponent<Rigidbody>();
            go.AddComponent<CapsuleCollider>();
            Attackable a = go.AddComponent<Attackable>();
            a.health = health;
            go.AddComponent<CharacterVals>();
            Effects e = go.AddComponent<Effects>();
            e.renderers = new Renderer[0];
            Spreader.Initialize();
            Spreader s = CastleFixture.Add<Spreader>("Spreader", go.transform);
            c = go.AddComponent<Character>();
            c.type = Character.Type.SexyKnight;
            // Character's references are set by hand to the parts added above.
            c.transform = go.transform;
            c.rigidbody = body;
            c.attackable = a;
            c.effects = e;
            c.spreader = s;
            c.speed = 3;
            c.accel = 10;
            // Both chances start at zero, so a hero rolls no random side effect; PickupTests
            // raises doomShekelChance to 1 where it wants a drop.
            c.trapAgroChance = 0;
            c.doomShekelChance = 0;
            // The hero starts at the floor center of the given tile.
            go.transform.position = Castle.GetFloorCenter(at);
        });
        return c;
    }

    [Fact]
    public void HeroWalksToThePrincessAndGrabsHer()
    {
        CastleFixture f = CastleFixture.Build();
        Princess p = PrincessAtMachine(f);
        Character hero = Hero(new Coords(7, 2));
        hero.Go();
        Host.Run(5);
        Assert.True(hero.rigidbody.velocity.x < 0, "walks left toward the machine at x 4");

        // Moving the hero onto the machine's tile (4,2) skips the walk; five frames are then
        // enough for the grab.
        hero.transform.position = Castle.GetFloorCenter(new Coords(4, 2));
        Host.Run(5);
        // The grab parents her to the hero, takes her out of the machine and sets
        // grabbedThisNight, a static that NightTests resets for each night.
        Assert.Same(hero.transform, p.transform.parent);
        Assert.False(p.inMachine);
        Assert.True(Princess.grabbedThisNight);
        Assert.Same(p.GetComponent<Goal>(), hero.carriedGoal);
    }

    [Fact]
    public void TheMapsStepTowardTheNearestGoalAndStopOnIt()
    {
        CastleFixture.Build();
        // The maps are rebuilt from scratch with goal 0 at (2,2) and goal 1 at (7,4), and Refresh
        // recomputes them.
        Navigation.Initialize();
        Navigation.f.AddGoal(Castle.GetIndex(new Coords(2, 2)));
        Navigation.f.AddGoal(Castle.GetIndex(new Coords(7, 4)));
        Navigation.f.Refresh();
        // From (4,2) the move is one tile left toward goal 0 on the same floor, from (5,4) it is
        // one tile right toward goal 1, and on a goal it is zero.
        Assert.Equal(new Coords(-1, 0), Navigation.f.GetMove(new Coords(4, 2)));
        Assert.Equal(new Coords(1, 0), Navigation.f.GetMove(new Coords(5, 4)));
        Assert.Equal(Coords.zero, Navigation.f.GetMove(new Coords(7, 4)));
        // GetGoal gives the index of the goal a tile routes to: (6,2) on floor 2 goes to goal 0,
        // and (0,4) on floor 4 goes to goal 1.
        Assert.Equal(0, Navigation.f.GetGoal(Castle.GetIndex(new Coords(6, 2))));
        Assert.Equal(1, Navigation.f.GetGoal(Castle.GetIndex(new Coords(0, 4))));
    }

    [Fact]
    public void ADroppedPrincessFallsToTheFloorWhereSheIsAndHeroesHeadThere()
    {
        CastleFixture f = CastleFixture.Build();
        Princess p = PrincessAtMachine(f);
        Character hero = Hero(new Coords(4, 2));
        p.GetComponent<Goal>().Grab(hero);
        // The carrier moves to (6,2), and one frame runs while she is still carried.
        hero.transform.position = Castle.GetFloorCenter(new Coords(6, 2));
        Host.Step();
        p.GetComponent<Goal>().Drop();
        Object.DestroyImmediate(hero.gameObject);   // her carrier is gone
        Assert.Null(p.transform.parent);
        // Once dropped she has no parent and falls under gravity.
        Assert.True(p.rigidbody.useGravity);
        Host.Step();
        // One frame later the map already targets her tile: the move at (6,2) is zero, and from
        // (3,2) it is one step right.
        Assert.Equal(Coords.zero, Navigation.f.GetMove(new Coords(6, 2)));
        Assert.Equal(new Coords(1, 0), Navigation.f.GetMove(new Coords(3, 2)));
        Host.RunFor(1f);   // she lands on the floor under her and waits there
        // Landing turns gravity off again and sets her height to the floor center's y, and the map
        // still points at her tile.
        Assert.False(p.rigidbody.useGravity);
        Assert.Equal(Castle.GetFloorCenter(new Coords(6, 2)).y, p.transform.position.y);
        Assert.Equal(Coords.zero, Navigation.f.GetMove(new Coords(6, 2)));
    }
}
