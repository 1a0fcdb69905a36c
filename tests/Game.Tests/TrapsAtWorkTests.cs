using System;
using UnityEngine;
using Xunit;

// Job 7: traps and minions at work on heroes in a night: dragged from the shelf onto the castle,
// tapped as a player taps them, and touched by heroes (the engine's trigger messages).
public class TrapsAtWorkTests : IDisposable
{
    // Leaves no progress behind (stages won, challenge tallies) for the tests after it.
    public void Dispose() { Persistent.ResetData(); Challenge.Initialize(); }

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
        Host.BuildScene(() => CastleFixture.ChallengePopup());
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

    static Character Hero(Coords at)
    {
        Character hero = HeroTests.Hero(at);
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

    static void Touch(Component trap, Component hero)
    {
        Host.SendMessageTo(trap.gameObject, "OnTriggerEnter", hero.GetComponent<Collider>());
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
        Placed<Cannon>(f, TrapType.PirateCannon, new Coords(7, 1));
        Placed<Laser>(f, TrapType.Laser, new Coords(2, 1));
        Placed<SlotMachine>(f, TrapType.SlotMachine, new Coords(5, 0));
        Host.RunFor(1.5f);   // they settle
        Character kicked = Hero(new Coords(2, 2));
        Character shot = Standing(new Coords(6, 1));
        Character spun = Hero(new Coords(4, 0));
        int boots = Challenge.challengeProg[21], lasered = Challenge.challengeProg[25];

        Tap(f, new Coords(2, 2));
        Host.RunFor(0.5f);
        Touch(boot, kicked);   // the swinging boot meets him 0.46 s into its clip
        Assert.Equal(70, kicked.attackable.healthNow);
        Assert.Equal(boots + 1, Challenge.challengeProg[21]);

        Tap(f, new Coords(7, 1));   // the cannon at the right end fires its ball left along the floor
        Host.RunFor(0.5f);
        Assert.Equal(80, shot.attackable.healthNow);
        Assert.False(UnityEngine.Object.FindObjectOfType(typeof(Projectile)));

        for (int i = 0; i < 4; i++) Tap(f, new Coords(2, 1));   // three charges, the fourth tap is refused
        Host.RunFor(1f);   // the bolts cross the floor to him
        Assert.Equal(35, shot.attackable.healthNow);
        Assert.Equal(lasered + 3, Challenge.challengeProg[25]);

        Tap(f, new Coords(5, 0));
        Host.RunFor(0.6f);
        Assert.Equal(60, spun.attackable.healthNow);
        Assert.Empty(Host.Exceptions);
    }

    // A hero standing on a tile (his speed held at 0), as the physics step finds him there.
    static Character Standing(Coords at)
    {
        Character hero = HeroTests.Hero(at);
        hero.Go();
        hero.speed = 0;
        return hero;
    }

    [Fact]
    public void TeslaCoilAcToxicVentAndTentaclesStrikeHeroesOnTheirTiles()
    {
        CastleFixture f = Night(p =>
        {
            p.TrapPrefab(TrapType.TeslaCoil, VerticalPlacement.floor, Trap<Zapper>(z =>
            {
                z.damage = 10; z.chainCount = 2; z.cooldown = 5;
                z.origin = z.transform;
                z.electricity = CastleFixture.New("Electricity", z.transform);
                z.arcProto = CastleFixture.New("Arc", z.transform).transform;
            }));
            p.TrapPrefab(TrapType.AC, VerticalPlacement.floor, Trap<AC>(a =>
            {
                a.duration = 2;
                CastleFixture.Add<ParticleSystem>("Frost", a.transform);
            }));
            p.TrapPrefab(TrapType.ToxicVent, VerticalPlacement.floor, Trap<ToxicVent>(v => { v.damage = 10; v.duration = 2; }));
            p.TrapPrefab(TrapType.Tentacles, VerticalPlacement.ceiling, Trap<Tentacles>(t =>
            {
                t.damage = 25; t.cooldown = 1;
                t.grip = CastleFixture.New("Grip", t.transform).transform;
            }));
        }, TrapType.TeslaCoil, TrapType.AC, TrapType.ToxicVent, TrapType.Tentacles);
        Placed<Zapper>(f, TrapType.TeslaCoil, new Coords(2, 2));
        Placed<AC>(f, TrapType.AC, new Coords(6, 2));
        Placed<ToxicVent>(f, TrapType.ToxicVent, new Coords(7, 2));
        Tentacles tentacles = Placed<Tentacles>(f, TrapType.Tentacles, new Coords(6, 1));
        int zaps = Challenge.challengeProg[Challenge.countAchievements], chills = Challenge.challengeProg[5];

        Character zapped1 = Standing(new Coords(2, 2)), zapped2 = Standing(new Coords(2, 2));
        Character chilled = Standing(new Coords(6, 2)), poisoned = Standing(new Coords(7, 2));
        Character shielded = Standing(new Coords(6, 1));
        Shield shield = null;
        Host.BuildScene(() =>
        {
            shield = CastleFixture.Add<Shield>("Snorkel", shielded.transform);
            shield.gameObject.AddComponent<Attackable>().health = 50;
            shield.gameObject.AddComponent<Effects>().renderers = new Renderer[0];
            shield.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        });
        shield.Hold(shielded.attackable);
        Host.Run(4);

        Assert.Equal(90, zapped1.attackable.healthNow);   // the coil's arc chains to the second hero
        Assert.Equal(90, zapped2.attackable.healthNow);
        Assert.True(zapped1.HasInfluence(Character.Inf.Shock));
        Assert.Equal(zaps + 2, Challenge.challengeProg[Challenge.countAchievements]);
        Assert.True(chilled.HasInfluence(Character.Inf.Chill));
        Assert.Equal(chills + 1, Challenge.challengeProg[5]);
        Assert.True(poisoned.HasInfluence(Character.Inf.Poison));
        Assert.True(poisoned.attackable.healthNow <= 90);
        Assert.Same(tentacles.grip, shield.transform.parent);   // the tentacles snatch the shield first
        Assert.False(shielded.attackable.shield);
        Assert.Equal(100, shielded.attackable.healthNow);
        Host.RunFor(1.1f);
        Assert.Equal(75, shielded.attackable.healthNow);        // then whip the hero
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void DripperGeneratorIronMaidenAndTrollAtWork()
    {
        CastleFixture f = Night(p =>
        {
            p.TrapPrefab(TrapType.AcidDripper, VerticalPlacement.ceiling, Trap<Dripper>(d =>
            {
                d.speed = 1; d.dripDelay = 0.5f;
                d.animation.AddClip(new AnimationClip { wrapMode = WrapMode.Loop }, "attack");   // a drip each loop
                GameObject puddle = CastleFixture.New("Puddle");
                puddle.AddComponent<Construct>();
                d.puddleProto = Host.MakePrefab(puddle).transform;
            }));
            p.ProjectilePrefab(TrapMeta.ProjType.AcidDrip, go =>
            {
                go.GetComponent<Rigidbody>().useGravity = true;
                go.AddComponent<Drip>().damage = 20;
            });
            p.TrapPrefab(TrapType.Generator, VerticalPlacement.floor, Trap<Generator>(g =>
            {
                g.cyclesPerScream = 2; g.verticalSpeed = 5;
                g.animation.AddClip(new AnimationClip { length = 0.5f, wrapMode = WrapMode.Loop }, "idle");
            }));
            p.TrapPrefab(TrapType.IronMaiden, VerticalPlacement.floor, Trap<IronMaiden>(m => { m.damage = 30; m.screams = 2; m.cooldown = 5; }));
            p.TrapPrefab(TrapType.FatTroll, VerticalPlacement.floor, Trap<Troll>(t =>
            {
                t.hitTime = 0.5f;
                t.GetComponent<Construct>().blocks = true;   // heroes must break him to pass
                t.GetComponent<Attackable>().health = 90;
                foreach (string clip in new[] { "idleA", "idleB", "lowHit", "highHit", "settle", "explode" })
                    t.animation.AddClip(new AnimationClip(), clip);
            }));
        }, TrapType.AcidDripper, TrapType.Generator, TrapType.IronMaiden, TrapType.FatTroll);
        Placed<Dripper>(f, TrapType.AcidDripper, new Coords(2, 1));
        Placed<Generator>(f, TrapType.Generator, new Coords(7, 1));
        IronMaiden maiden = Placed<IronMaiden>(f, TrapType.IronMaiden, new Coords(6, 2));
        Troll troll = Placed<Troll>(f, TrapType.FatTroll, new Coords(2, 0));
        int generating = Challenge.challengeProg[12];
        Host.RunFor(2f);   // they settle; the generator's idle loops twice and it throws a scream
        Assert.Equal(generating + 1, Challenge.challengeProg[12]);
        Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(Pickup)));

        Character dripped = Standing(new Coords(2, 1));
        Character caught = Standing(new Coords(6, 2));
        Host.RunFor(1.3f);
        Assert.Equal(Character.State.doorDelay, caught.state);   // held inside the maiden
        Host.RunFor(1.5f);
        Assert.True(dripped.attackable.healthNow <= 60, "a drop fell on him each loop");
        Assert.Equal(70, caught.attackable.healthNow);   // released, hurt, and screams thrown out
        Assert.Equal(Character.State.run, caught.state);
        Assert.Equal(4, UnityEngine.Object.FindObjectsOfType(typeof(Pickup)).Length);   // the maiden's two, the generator's second

        caught.transform.position = Castle.GetFloorCenter(new Coords(7, 2));   // he has gone on
        maiden.GetComponent<Attackable>().Hit(1000, caught.gameObject);
        Host.Step();
        Assert.False(maiden);
        Assert.Equal(70, caught.attackable.healthNow);   // a maiden broken later does not hurt him again

        Character blocked = Hero(new Coords(2, 0));   // the troll stands in his way: a blow each attack loop
        blocked.damage = 30;
        blocked.atkDelay = 0.2f;
        Host.RunFor(0.25f);
        Assert.Equal(60, troll.GetComponent<Attackable>().healthNow);
        Assert.True(troll.animation.IsPlaying("lowHit"));
        Host.RunFor(1.25f);
        Assert.Equal(30, troll.GetComponent<Attackable>().healthNow);
        Host.RunFor(1f);
        Assert.True(troll.animation.IsPlaying("explode"));
        Host.RunFor(1.2f);
        Assert.False(troll);
        Assert.False(Castle.GetConstruct(new Coords(2, 0), VerticalPlacement.floor));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void AnIronMaidenBrokenWhileReachingForAHeroLeavesHimBe()
    {
        CastleFixture f = Night(p => p.TrapPrefab(TrapType.IronMaiden, VerticalPlacement.floor, Trap<IronMaiden>(m => m.damage = 30)), TrapType.IronMaiden);
        IronMaiden maiden = Placed<IronMaiden>(f, TrapType.IronMaiden, new Coords(6, 2));
        Host.RunFor(1.5f);   // it settles
        Character hero = Standing(new Coords(6, 2));
        Host.RunFor(0.3f);   // it swings for him; its grab lands only at the end of the clip
        Character.State state = hero.state;
        maiden.GetComponent<Attackable>().Hit(1000, hero.gameObject);
        Host.Step();
        Assert.False(maiden);
        Assert.Equal(100, hero.attackable.healthNow);
        Assert.Equal(state, hero.state);
    }

    [Fact]
    public void ADecoyPrincessBlowsUpHerCarrierAndATiltedBoulderRollsIntoAHero()
    {
        CastleFixture f = Night(p =>
        {
            p.TrapPrefab(TrapType.DecoyPrincess, VerticalPlacement.floor, go =>
            {
                go.AddComponent<Animation>().wrapMode = WrapMode.ClampForever;
                go.AddComponent<Goal>().type = Goal.Type.decoy;
                DecoyPrincess decoy = go.AddComponent<DecoyPrincess>();
                decoy.countdown = 1; decoy.range = 5; decoy.damage = 50;
                decoy.skull = CastleFixture.New("Skull", go.transform).transform;
                decoy.numbers = new Transform[0];
            });
            p.TrapPrefab(TrapType.Boulder, VerticalPlacement.floor, go =>
            {
                go.tag = "Boulder";
                BoxCollider box = go.AddComponent<BoxCollider>();
                box.size = new Vector3(3, 3, 3);   // a tile wide
                box.isTrigger = true;
                Boulder b = go.AddComponent<Boulder>();
                b.transform = go.transform;
                b.rigidbody = go.AddComponent<Rigidbody>();
                b.rigidbody.useGravity = false;
                b.gfx = CastleFixture.New("Gfx", go.transform).transform;
                b.animator = CastleFixture.Add<Animator>("Animator", b.gfx);
                b.particles = CastleFixture.New("Particles", go.transform);
                b.audioClipRoll = new AudioClip[3];
                b.accel = 30; b.speedMax = 8; b.speedMinForDamage = 1; b.damageMax = 40;
                b.hitsLeft = 2; b.hitsPerCrack = 1;
            });
        }, TrapType.DecoyPrincess, TrapType.Boulder);
        DecoyPrincess decoy = Placed<DecoyPrincess>(f, TrapType.DecoyPrincess, new Coords(6, 2));
        Character carrier = Hero(new Coords(7, 2));
        for (int i = 0; i < 180 && !carrier.carriedGoal; i++) Host.Step();
        Assert.Same(decoy.GetComponent<Goal>(), carrier.carriedGoal);   // he takes her for the princess
        Host.RunFor(0.9f);
        Host.Step(0.2f);   // her countdown runs out halfway through a long frame (ten physics steps)
        Assert.False(decoy);
        Assert.Null(carrier.carriedGoal);
        Assert.Equal(50, carrier.attackable.healthNow);

        Character rolledOver = Standing(new Coords(5, 0));
        Input.acceleration = new Vector3(1, 0, 0);   // the device tilted to the right
        Boulder boulder = Placed<Boulder>(f, TrapType.Boulder, new Coords(4, 0));
        int rolls = Challenge.challengeProg[52];
        Host.RunFor(1f);
        Input.acceleration = Vector3.zero;
        Assert.True(boulder.rigidbody.velocity.x > 0);
        Assert.True(rolledOver.attackable.healthNow <= 60, "hit at full speed");
        Assert.Equal(rolls + 1, Challenge.challengeProg[52]);
        Character last = Standing(new Coords(6, 0)), spared = Standing(new Coords(6, 0));
        Host.Step();
        Touch(boulder, last);     // its last hit: it crumbles, and is removed a moment later
        Touch(boulder, spared);
        Assert.True(last.attackable.healthNow < 100);
        Assert.Equal(100, spared.attackable.healthNow);
        Assert.Equal(rolls + 2, Challenge.challengeProg[52]);
        Assert.Empty(Host.Exceptions);
    }

    // A minion prefab (TrapMeta's inspector, or Protos' draggable spark): its clips in slot order,
    // body, health, the map registrar it turns on when landed.
    public static GameObject MinionPrefab(TrapType type, Minion.Type kind, string[] clips)
    {
        GameObject go = CastleFixture.New(type.ToString());
        Animation anim = go.AddComponent<Animation>();
        foreach (string clip in clips)   // run, walk, idle and attack loop
            anim.AddClip(new AnimationClip { wrapMode = Array.IndexOf(new[] { "run", "walk", "idle", "attack" }, clip) >= 0 ? WrapMode.Loop : WrapMode.Default }, clip);
        go.AddComponent<Rigidbody>().useGravity = false;
        go.AddComponent<BoxCollider>().isTrigger = true;
        go.AddComponent<Attackable>().health = 50;
        go.AddComponent<Effects>().renderers = new Renderer[0];
        Minion m = go.AddComponent<Minion>();
        m.type = kind; m.damage = 20; m.atkDelay = 0.3f; m.speedRun = 3; m.speedWalk = 1; m.accel = 10;
        go.AddComponent<MinionMapRegistrar>().enabled = false;
        go.SetActive(false);
        return Host.MakePrefab(go);
    }

    [Fact]
    public void ABombMinionBlowsUpOnceInAFrameOfTwoPhysicsSteps()
    {
        CastleFixture f = Night(p => p.traps[(int)TrapType.BombMinion] = MinionPrefab(TrapType.BombMinion, Minion.Type.bomb, new[] { "hold", "run", "walk", "idle", "alert", "attack", "settle", "fall" }), TrapType.BombMinion);
        f.DragToTile(TrapType.BombMinion, new Coords(6, 1));
        Character hero = Standing(new Coords(7, 1));
        for (int i = 0; i < 600 && hero.state != Character.State.attack; i++) Host.Step();   // it lands, spots him and runs over
        Host.Run(40, 0.04f);   // it blows up at the end of its attack clip, in frames of two physics steps
        Assert.Empty(UnityEngine.Object.FindObjectsOfType(typeof(Minion)));
        Assert.Equal(80, hero.attackable.healthNow);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void AHurtMedicMinionGoesToHealAHurtMinionFartherOnItsFloor()
    {
        CastleFixture f = Night(p =>
        {
            p.traps[(int)TrapType.Minion] = MinionPrefab(TrapType.Minion, Minion.Type.basic, new[] { "hold", "run", "walk", "idle", "alert", "attack", "settle", "fall" });
            GameObject medic = MinionPrefab(TrapType.MedicMinion, Minion.Type.medic, new[] { "hold", "run", "walk", "idle", "alert", "singStart", "settle", "fall", "sing", "singEnd" });
            CastleFixture.Add<ParticleSystem>("Notes", medic.transform);
            CastleFixture.Add<Animation>("Heart", medic.transform);
            p.traps[(int)TrapType.MedicMinion] = medic;
            p.protos.healingV = Host.MakePrefab(CastleFixture.New("Healing")).transform;
        }, TrapType.Minion, TrapType.MedicMinion);
        f.DragToTile(TrapType.MedicMinion, new Coords(2, 2));
        f.DragToTile(TrapType.Minion, new Coords(7, 2));
        Host.RunFor(1f);   // they land
        Attackable ally = null;
        foreach (Minion m in UnityEngine.Object.FindObjectsOfType(typeof(Minion)))
        {
            m.GetComponent<Attackable>().Hit(20, null);
            if (m.type == Minion.Type.basic) ally = m.GetComponent<Attackable>();
        }
        Host.RunFor(12f);   // the medic spots him, runs over and sings
        Assert.True(ally.healthNow > 30, "healed");
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void TheSparkPathsAreBuiltForACastleWithAGapAtAFloorsEnd()
    {
        // The way down the gap's outer side at (9,3) leads to (9,2), outside the narrow floors below.
        CastleFixture.Build(8, p => p.castle.tilesp[3 * Castle.spaces + 9] = (int)Tile.Gap);
        Game.InitializeAI();   // as the night's castle loads
    }

    [Fact]
    public void ADroppedMinionFightsAHeroAndASparkMinionShocksOne()
    {
        CastleFixture f = Night(p =>
        {
            p.traps[(int)TrapType.Minion] = MinionPrefab(TrapType.Minion, Minion.Type.basic, new[] { "hold", "run", "walk", "idle", "alert", "attack", "settle", "fall" });
            p.protos.sparkMinionV = MinionPrefab(TrapType.SparkMinion, Minion.Type.spark, new[] { "settle", "run", "walk", "idle", "alert", "attack", "land", "fall" }).transform;
            // The spark trap that the landed minion becomes: it settles as it appears, then runs.
            GameObject go = CastleFixture.New("SparkMinion", null, "SparkMinion");
            go.AddComponent<Animation>().clip = new AnimationClip { name = "settle" };
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(1, 5, 4);   // from the surface it runs on up into the heroes' walking plane
            SparkMinion spark = go.AddComponent<SparkMinion>();
            spark.speed = 6;
            spark.hitsLeft = 2;
            spark.bigSpark = CastleFixture.New("BigSpark", go.transform);
            spark.eyeSpark = CastleFixture.New("EyeSpark", go.transform);
            spark.bigSpark.SetActive(false);
            spark.eyeSpark.SetActive(false);
            go.SetActive(false);
            p.traps[(int)TrapType.SparkMinion] = Host.MakePrefab(go);
        }, TrapType.Minion, TrapType.SparkMinion);
        int minionHits = Challenge.challengeProg[6];
        f.DragToTile(TrapType.Minion, new Coords(6, 1));
        Assert.Equal(1, UnityEngine.Object.FindObjectsOfType(typeof(Minion)).Length);
        Character fought = Standing(new Coords(7, 1));   // he comes after the minion is in
        Host.RunFor(6f);   // it drops, lands, spots him, runs over and strikes again and again
        Assert.True(fought.attackable.healthNow <= 40);
        Assert.True(Challenge.challengeProg[6] > minionHits);

        Character shocked = Standing(new Coords(6, 2));   // where the spark lands, far from its path's start at (2,0)
        f.DragToTile(TrapType.SparkMinion, new Coords(6, 2));
        Host.RunFor(1.2f);   // it lands and becomes the trap, which settles
        SparkMinion landed = UnityEngine.Object.FindObjectOfType(typeof(SparkMinion)) as SparkMinion;
        Assert.Equal(new Coords(6, 2), Castle.GetCoords(landed.transform.position));
        Host.RunFor(0.8f);   // settled, it runs along the floor from its own tile
        Assert.Equal(new Coords(5, 2), Castle.GetCoords(landed.transform.position));
        Assert.True(shocked.HasInfluence(Character.Inf.ShockMinion));
        Assert.Equal(60, shocked.attackable.healthNow);
        Character last = Standing(new Coords(6, 0)), spared = Standing(new Coords(6, 0));
        Host.Step();
        Touch(landed, last);     // its last charge: it bursts, and is removed at the end of the frame
        Touch(landed, spared);
        Assert.Equal(60, last.attackable.healthNow);
        Assert.Equal(100, spared.attackable.healthNow);
        Assert.Empty(Host.Exceptions);
    }
}
