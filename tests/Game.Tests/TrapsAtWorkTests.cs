using System;
using UnityEngine;
using Xunit;

// Job 7: traps and minions at work on heroes in a night: dragged from the shelf onto the castle,
// tapped as a player taps them, and touched by heroes (the engine's trigger messages).
public class TrapsAtWorkTests
{
    // A trap prefab's parts as TrapMeta's inspector holds them: health, effects, trigger, clips
    // that hold their last pose, then the trap's own component.
    static Action<GameObject> Trap<T>(Action<T> setup = null) where T : Component
    {
        return go =>
        {
            go.AddComponent<Attackable>().health = 100;
            go.AddComponent<Effects>().renderers = new Renderer[0];
            go.AddComponent<BoxCollider>().isTrigger = true;
            go.AddComponent<Animation>().wrapMode = WrapMode.ClampForever;
            T trap = go.AddComponent<T>();
            if (setup != null) setup(trap);
        };
    }

    static Animation ChildClip(GameObject go, string name)
    {
        return CastleFixture.Add<Animation>(name, go.transform);
    }

    // The night: these traps on the shelf, screams to pay for them, the princess in her machine,
    // picking on (what Game.Begin3 does).
    static CastleFixture Night(Action<CastleFixture> prefabs, params TrapType[] shelf)
    {
        CastleFixture f = CastleFixture.Build(8, prefabs);
        f.ShelveForNight(shelf);
        Game.screams = 5000;
        HeroTests.PrincessAtMachine(f);
        Host.BuildScene(() =>
        {
            // The challenge popup a completed challenge shows.
            Challenge popup = CastleFixture.Add<Challenge>("ChallengePopup");
            popup.gameObject.AddComponent<Animation>();
            popup.icon = CastleFixture.Add<UISprite>("Icon", popup.transform);
            popup.description = CastleFixture.Add<UILabel>("Description", popup.transform);
            popup.header = CastleFixture.Add<UILabel>("Header", popup.transform);
            popup.badge = CastleFixture.Add<UISprite>("Badge", popup.transform);
        });
        Challenge.Initialize();
        Control.control.cameraAndPickingEnabled = true;
        return f;
    }

    static T Placed<T>(CastleFixture f, TrapType type, Coords at) where T : Component
    {
        f.DragToTile(type, at);
        Assert.Equal(Construct.PlacementResult.success, Construct.placementResult);
        return Castle.GetConstruct(at, f.traps[(int)type].GetComponent<Construct>().verticalPlacement).GetComponent<T>();
    }

    static Character Hero(Coords at, float health = 100)
    {
        Character hero = HeroTests.Hero(at, health);
        hero.Go();
        Host.Step();
        return hero;
    }

    // A finger down on the trap and up again (Control picks the construct under it).
    static void Tap(CastleFixture f, Coords at)
    {
        Vector3 screen = f.camera.WorldToScreenPoint(Castle.GetWallCenter(at));
        CastleFixture.Touch(screen, TouchPhase.Began);
        Host.Step();
        CastleFixture.Touch(screen, TouchPhase.Ended);
        CastleFixture.NoTouch();
        Host.Step();
    }

    static void Touch(Component trap, Component hero, string message = "OnTriggerEnter")
    {
        Host.SendMessageTo(trap.gameObject, message, hero.GetComponent<Collider>());
    }

    [Fact]
    public void TappedBootCannonLaserAndSlotMachineHitTheHeroes()
    {
        CastleFixture f = Night(p =>
        {
            p.TrapPrefab(TrapType.Boot, VerticalPlacement.floor, Trap<Boot>(b =>
            {
                b.damage = 30; b.speed = 5; b.cooldown = 3;
                b.activeIdle = ChildClip(b.gameObject, "ActiveIdle");
            }));
            p.TrapPrefab(TrapType.PirateCannon, VerticalPlacement.floor, Trap<Cannon>(c =>
            {
                c.muzzle = CastleFixture.New("Muzzle", c.transform).transform;
                c.activeIdle = ChildClip(c.gameObject, "ActiveIdle");
                c.shootDelay = 0.2f; c.cooldown = 1;
            }));
            p.TrapPrefab(TrapType.Laser, VerticalPlacement.wall, Trap<Laser>(l =>
            {
                l.muzzle = CastleFixture.New("Muzzle", l.transform).transform;
                l.activeIdle = ChildClip(l.gameObject, "ActiveIdle");
                l.bar = CastleFixture.New("Bar", l.transform).transform;
                l.lights = new Transform[3];
                for (int i = 0; i < 3; i++) l.lights[i] = CastleFixture.New("Light" + i, l.transform).transform;
            }));
            p.TrapPrefab(TrapType.SlotMachine, VerticalPlacement.floor, Trap<SlotMachine>(s =>
            {
                s.damage = 40; s.winChance = 1; s.spinTime = 0.5f; s.cooldown = 5;
            }));
            p.ProjectilePrefab(TrapMeta.ProjType.Ball, go =>
            {
                go.AddComponent<Projectile>().damage = 20;
                CastleFixture.New("Ball", go.transform);
                CastleFixture.New("Fireball", go.transform).SetActive(false);
            });
            p.ProjectilePrefab(TrapMeta.ProjType.Laser, go =>
            {
                go.AddComponent<Projectile>().damage = 15;
                go.AddComponent<LaserBullet>();
            });
        }, TrapType.Boot, TrapType.PirateCannon, TrapType.Laser, TrapType.SlotMachine);
        Boot boot = Placed<Boot>(f, TrapType.Boot, new Coords(2, 2));
        Placed<Cannon>(f, TrapType.PirateCannon, new Coords(2, 1));
        Laser laser = Placed<Laser>(f, TrapType.Laser, new Coords(6, 1));
        Placed<SlotMachine>(f, TrapType.SlotMachine, new Coords(5, 0));
        Host.RunFor(1.5f);   // they settle
        Character kicked = Hero(new Coords(2, 2));
        Character shot = Hero(new Coords(4, 1));
        Character spun = Hero(new Coords(4, 0));
        int boots = Challenge.challengeProg[21];

        Tap(f, new Coords(2, 2));
        Host.RunFor(0.5f);
        Touch(boot, kicked);   // the kick lands 0.46 s into its clip
        Assert.Equal(70, kicked.attackable.healthNow);
        Assert.Equal(boots + 1, Challenge.challengeProg[21]);

        Tap(f, new Coords(2, 1));
        Host.RunFor(0.3f);
        Projectile ball = UnityEngine.Object.FindObjectOfType(typeof(Projectile)) as Projectile;
        Assert.True(ball.transform.position.x < Castle.GetWallCenter(new Coords(2, 1)).x + 3, "fired along the floor");
        Touch(ball, shot);
        Host.Step();
        Assert.Equal(80, shot.attackable.healthNow);
        Assert.False(ball);

        for (int i = 0; i < 4; i++) Tap(f, new Coords(6, 1));   // three charges, the fourth tap is refused
        Assert.Equal(3, UnityEngine.Object.FindObjectsOfType(typeof(LaserBullet)).Length);
        Touch(UnityEngine.Object.FindObjectOfType(typeof(LaserBullet)) as LaserBullet, shot);
        Assert.Equal(65, shot.attackable.healthNow);

        Tap(f, new Coords(5, 0));
        Host.RunFor(0.6f);
        Assert.Equal(60, spun.attackable.healthNow);
        Assert.Empty(Host.Exceptions);
    }
}
