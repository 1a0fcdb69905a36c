/*
 * Sets traps and projectiles against heroes in a CastleFixture and checks damage, hero states and
 * Challenge.challengeProg counters as Host runs the engine. Place builds a trap object the way the
 * castle holds one and sets it on a tile through Construct; RunningHero readies the princess and
 * starts a hero. Contact normally comes from the physics step during Host.Run and Step, but the
 * projectile test sends OnTriggerEnter itself.
 */
using UnityEngine;
using Xunit;

// Job 7: traps at work on heroes (the engine's physics step sends the trigger messages).
public class TrapTests
{
    // A trap as placed in the castle: Construct at the tile, health, tap handle, effects, trigger.
    public static T Place<T>(Coords at, VerticalPlacement vp = VerticalPlacement.floor) where T : Component
    {
        // Assigned inside the BuildScene callback and returned once that callback has run.
        T trap = null;
        Host.BuildScene(() =>
        {
            GameObject go = CastleFixture.New(typeof(T).Name);
            go.layer = 13;
            Construct c = go.AddComponent<Construct>();
            c.verticalPlacement = vp;
            go.AddComponent<Attackable>().health = 100;
            go.AddComponent<Pickable>();
            go.AddComponent<Effects>().renderers = new Renderer[0];
            // A trigger collider, so hero contact reaches the trap as trigger messages.
            go.AddComponent<BoxCollider>().isTrigger = true;
            go.AddComponent<Animation>();
            // T is added after the other components, so they are already on the object when it is
            // created.
            trap = go.AddComponent<T>();
            // The origin tile is set before Place puts the trap there.
            c.SetOrigin(at);
            c.Place();
        });
        return trap;
    }

    static Character RunningHero(CastleFixture f, Coords at)
    {
        // The princess is set up first, then the hero is made, sent moving and given one Step.
        HeroTests.PrincessAtMachine(f);
        Character hero = HeroTests.Hero(at);
        hero.Go();
        Host.Step();
        return hero;
    }

    [Fact]
    public void SpikesStrikeTheHeroOnThemOncePerCooldown()
    {
        CastleFixture f = CastleFixture.Build();
        Character hero = RunningHero(f, new Coords(6, 3));
        Trap spikes = Place<Trap>(new Coords(6, 3));
        spikes.damage = 30;
        spikes.cooldown = 1;
        Host.Run(3);   // the engine's trigger messages: enter, then stay (hero near), then the strike
        // 100 health less one 30-point strike leaves 70. Half a second later it is still 70,
        // because the cooldown is 1 second.
        Assert.Equal(70, hero.attackable.healthNow);
        Host.RunFor(0.5f);
        Assert.Equal(70, hero.attackable.healthNow);
    }

    [Fact]
    public void AStomperPlacedBeforeTheHeroSmashesHimWhenTappedThenCoolsDown()
    {
        CastleFixture f = CastleFixture.Build();
        Stomper stomper = Place<Stomper>(new Coords(6, 3), VerticalPlacement.ceiling);
        Character hero = RunningHero(f, new Coords(6, 3));
        stomper.damage = 40;
        stomper.cooldown = 10;
        Host.Step();
        int smashed = Challenge.challengeProg[7];
        Pickable tap = stomper.GetComponent<Pickable>();
        // This pair of Pick calls is the tap that fires the stomper.
        tap.Pick(false);
        tap.Pick(true);
        Host.RunFor(0.5f);
        // 100 less 40 is 60. The second tap falls within the 10-second cooldown and deals nothing.
        Assert.Equal(60, hero.attackable.healthNow);
        Assert.Equal(smashed + 1, Challenge.challengeProg[7]);
        Assert.True(stomper.InCooldown());
        tap.Pick(false);
        tap.Pick(true);
        Host.RunFor(0.5f);
        Assert.Equal(60, hero.attackable.healthNow);
    }

    [Fact]
    public void TheTreadmillHoldsAHeroThenThrowsHimBackOnHisFloor()
    {
        CastleFixture f = CastleFixture.Build();
        Character hero = RunningHero(f, new Coords(6, 3));
        Treadmill mill = Place<Treadmill>(new Coords(6, 3));
        mill.duration = 1;
        Host.Step();
        int onMills = Challenge.challengeProg[20];
        // The second Step puts the hero on the treadmill and raises the counter by one.
        Host.Step();
        Assert.Equal(Character.State.treadmill, hero.state);
        Assert.Equal(onMills + 1, Challenge.challengeProg[20]);
        Host.RunFor(1.2f);
        Assert.NotEqual(Character.State.treadmill, hero.state);
        Assert.Equal(Character.State.jumpHold, hero.state);
        // After the one-second duration he leaves in jumpHold, and the counter goes back to
        // onMills.
        Assert.Equal(onMills, Challenge.challengeProg[20]);
    }

    [Fact]
    public void ATrapDoorOpensUnderARunningHeroWhoFallsThrough()
    {
        CastleFixture f = CastleFixture.Build();
        Character hero = RunningHero(f, new Coords(6, 4));
        TrapDoor door = Place<TrapDoor>(new Coords(6, 4));
        Host.Step();
        int fallen = Challenge.challengeProg[15];
        Host.Step();
        Assert.True(door.isOpen);
        Assert.Equal(Character.State.trapDoorFall, hero.state);
        Assert.Equal(fallen + 1, Challenge.challengeProg[15]);
        Host.RunFor(0.2f);
        Assert.True(door.isOpen);   // kept open while he falls through it
        Host.RunFor(1f);
        Assert.NotEqual(Character.State.trapDoorFall, hero.state);   // landed on the floor below
        // He fell from row 4 to row 3.
        Assert.Equal(3, Castle.GetCoords(hero.transform.position).y);
        Assert.False(door.isOpen);
    }

    [Fact]
    public void AnArchersArrowHitsTheTrapOnceInHisName()
    {
        CastleFixture f = CastleFixture.Build();
        Attackable spikes = Place<Trap>(new Coords(6, 3)).GetComponent<Attackable>();
        GameObject archer = CastleFixture.New("Archer");
        Host.Step();
        GameObject hitter = null;
        // Records the second argument the trap's hit handler receives.
        spikes.onHit = (damage, by) => hitter = by;   // what the trap's hit handler is told
        Arrow arrow = CastleFixture.Add<Arrow>("Arrow");
        arrow.damage = 10;
        arrow.speed = 20;
        arrow.transform.position = Castle.GetWallCenter(new Coords(8, 3));
        arrow.Fire(spikes, archer, 1);   // facing 1 turns it to fly left, at the trap
        Host.Run(20, 0.04f);   // frames of two physics steps, as a device under 50 fps runs them
        Assert.False(arrow);
        // 100 health less the arrow's 10 is 90, and the arrow no longer exists.
        Assert.Equal(90, spikes.healthNow);
        Assert.Same(archer, hitter);
    }

    [Fact]
    public void AProjectileHitsTheFirstHeroItMeetsAndIsGone()
    {
        CastleFixture f = CastleFixture.Build();
        Character hero = RunningHero(f, new Coords(6, 3));
        Projectile bolt = CastleFixture.Add<Projectile>("Harpoon");
        bolt.damage = 25;
        bolt.influence = Character.Inf.None;
        Host.Step();
        Host.SendMessageTo(bolt.gameObject, "OnTriggerEnter", hero.GetComponent<Collider>());
        // The second enter message adds no damage: the hero loses only 25, and the bolt is
        // destroyed.
        Host.SendMessageTo(bolt.gameObject, "OnTriggerEnter", hero.GetComponent<Collider>());
        Host.Step();
        Assert.Equal(75, hero.attackable.healthNow);
        Assert.False(bolt);
    }
}
