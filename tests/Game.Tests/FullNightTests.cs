using System;
using UnityEngine;
using Xunit;

// Job 4 as a whole: the Game scene starts (Game.Start), the shop opens, Play begins the night,
// the castle level loads, the lights flicker, the spawn controller sends its waves through the
// front door, traps kill them, a floor is added between waves, the night is won and the results
// lead on. Job 9's skip/retry for evilness from the results.
public class FullNightTests : IDisposable
{
    // Leaves no progress behind (stages won, challenge tallies) for the tests after it.
    public void Dispose() { Persistent.ResetData(); Challenge.Initialize(); }

    static GameObject Prefab(GameObject go) { return Host.MakePrefab(go); }

    // A hero prototype as CharProtos holds it (HeroTests.Hero's parts, kept as a prefab).
    static Character HeroProto()
    {
        Character c = HeroTests.Hero(new Coords(-3, 0));
        c.damage = 5;
        c.atkDelay = 0.3f;
        Prefab(c.gameObject);
        return c;
    }

    // The Game scene's objects that Game.Start, the shop and the night's growth need, around the
    // castle fixture; the spawn controller holds `waves` waves of `heroes` knights each, from the door.
    static Results GameScene(out CastleFixture f, int waves, int heroes)
    {
        f = CastleFixture.Build(8, p => p.TrapPrefab(TrapType.Spikes, VerticalPlacement.floor, go =>
        {
            go.AddComponent<Attackable>().health = 100;
            go.AddComponent<Effects>().renderers = new Renderer[0];
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(3, 3, 3);
            Trap spikes = go.AddComponent<Trap>();
            spikes.damage = 1000;
            spikes.cooldown = 0.1f;
        }));
        Results results = NightTests.NightScene(f);
        HeroTests.PrincessAtMachine(f);
        CastleFixture fx = f;
        Host.BuildScene(() =>
        {
            Game g = fx.game;
            g.skipFlow = false;
            g.dialogue = CastleFixture.Add<Animation>("Dialogue");
            g.wipe = CastleFixture.Add<Wipe>("Wipe");
            g.lightning = CastleFixture.New("Lightning");
            g.lightning.SetActive(false);
            g.nightHeader = CastleFixture.Add<Animation>("NightHeader");
            g.randomizeShelfButton = CastleFixture.New("RandomizeShelf");
            g.uiRoot = CastleFixture.New("UIRoot").transform;
            g.metagameRoot = CastleFixture.New("Shop", g.uiRoot);
            g.metagameRoot.SetActive(false);
            g.shopProto = Prefab(CastleFixture.New("ShopScreen")).transform;
            PlayButton play = CastleFixture.Add<PlayButton>("PlayButton", g.metagameRoot.transform);
            play.gameObject.AddComponent<UISprite>();
            play.root = g.metagameRoot;
            play.equipMoreTraps = CastleFixture.New("EquipMoreTraps");

            // The roof with the villain at his lever, the light flicker, floor planks, backgrounds.
            GameObject top = CastleFixture.New("CastleTop");
            CastleTop castleTop = top.AddComponent<CastleTop>();
            castleTop.ani = CastleFixture.Add<Animation>("Master", top.transform);
            castleTop.ceiling = CastleFixture.New("Ceiling", top.transform).transform;
            castleTop.t1 = 0.2f; castleTop.t2 = 0.6f;
            CastleFixture.Villain(castleTop.ani.transform, null, 1.5f);
            Protos.castleTop = Prefab(top).transform;
            Protos.standardBackground = Prefab(CastleFixture.New("Background")).transform;
            Protos.doorway = Prefab(CastleFixture.New("Doorway")).transform;
            Protos.ground = Prefab(CastleFixture.New("Ground")).transform;
            GameObject door = CastleFixture.New("FrontDoor", null, "FrontDoor");
            door.AddComponent<Construct>();
            door.AddComponent<Attackable>().health = 12;   // three blows
            door.AddComponent<Rigidbody>().isKinematic = true;
            FrontDoor frontDoor = door.AddComponent<FrontDoor>();
            frontDoor.sprite = CastleFixture.Add<Animation>("Sprite", door.transform).transform;
            frontDoor.dust = CastleFixture.Add<ParticleSystem>("Dust", door.transform);
            frontDoor.wood = CastleFixture.Add<ParticleSystem>("Wood", door.transform);
            Protos.frontDoor = Prefab(door).transform;

            GameObject lights = CastleFixture.New("LightFlicker");
            LightFlicker below = null;
            for (int floor = 0; floor < 3; floor++)
            {
                LightFlicker light = CastleFixture.Add<LightFlicker>("Light" + floor, lights.transform);
                light.gameObject.AddComponent<MeshRenderer>();
                light.floor = floor;
                light.flickers = 2;
                light.speed = 4;
                if (below) below.nextUp = light;
                below = light;
            }
            g.lightFlickerProto = Prefab(lights);

            FloorAdd floorAdd = CastleFixture.Add<FloorAdd>("FloorAdd", null, "FloorAdd");
            floorAdd.gameObject.AddComponent<Rigidbody>().useGravity = false;
            GameObject plank = CastleFixture.New("Plank");
            plank.AddComponent<MeshRenderer>();
            floorAdd.protos2 = new[] { Prefab(plank).transform, Prefab(plank).transform };
            floorAdd.proto3 = Prefab(plank).transform;
            floorAdd.dustP = floorAdd.woodChunk1P = floorAdd.woodChunk2P = Prefab(CastleFixture.New("Dust")).transform;
            floorAdd.xStart = 6; floorAdd.speed = 12; floorAdd.accel2 = 40; floorAdd.delaySlide = 0.2f; floorAdd.delayClear = 0.2f;

            CastleFixture.FlyingMonkeyProto();

            CharProtos charProtos = CastleFixture.Add<CharProtos>("CharProtos");
            charProtos.protos = new Character[18];
            charProtos.protos[(int)Character.Type.SexyKnight] = HeroProto();

            SpawnController sc = UnityEngine.Object.FindObjectOfType(typeof(SpawnController)) as SpawnController;
            g.sceneMeta.spawnControllers[8] = sc;   // stage 8, night 0
            sc.delayStart = 1;
            sc.delayBetween = 2;
            for (int w = 0; w < waves; w++)
            {
                Spawner door1 = new Spawner { loc = SpawnerLoc.Door, delayMin = 0.8f, delayMax = 0.8f };
                door1.enemies.Add(new Enemy { type = Character.Type.SexyKnight, cap = heroes });
                Rank rank = new Rank();
                rank.spawners.Add(door1);
                Wave wave = new Wave { time = 30 };
                wave.ranks.Add(rank);
                sc.waves.Add(wave);
            }
        });
        f.game.sceneMeta.floorsAtEnd[8] = f.game.sceneMeta.floorsAtStart[8] + waves - 1;
        Game.night = -1;
        Game.nightRetry = -1;
        return results;
    }

    [Fact]
    public void ANightFromTheShopToTheResultsAndOnToTheNextStage()
    {
        Results results = GameScene(out CastleFixture f, 2, 2);
        Game game = f.game;
        game.enabled = true;   // the Game scene starts
        Host.RunFor(2f);   // the villain pushes the shop button
        Assert.Equal(Game.State.shop, game.state);
        Assert.True(game.metagameRoot.activeSelf);

        // In the shop: a full shelf of four (spikes among them), Play.
        foreach (TrapType t in new[] { TrapType.Spikes, TrapType.Crossbow, TrapType.Generator, TrapType.AC })
            f.trapShelf.ToggleTrap(t);
        Host.Step();
        PlayButton play = UnityEngine.Object.FindObjectOfType(typeof(PlayButton)) as PlayButton;
        Host.SendMessageTo(play.gameObject, "OnClick");
        for (int i = 0; i < 600 && game.state != Game.State.playing; i++) Host.Step();
        Assert.Equal(Game.State.playing, game.state);
        Assert.Equal(3, Game.floorsPlayable);
        Assert.True(Game.screams >= game.sceneMeta.GetScreams(8), "the night's screams to spend");

        // The spikes just inside the front door.
        Game.screams = 5000;
        f.DragToTile(TrapType.Spikes, new Coords(2, 0));
        Assert.Equal(Construct.PlacementResult.success, Construct.placementResult);

        int kills = Score.now.kills;
        // The knights batter the front door down, run onto the spikes; the lever adds a floor,
        // the monkey carries the machine up; the second wave dies the same way.
        for (int i = 0; i < 60 * 60 && game.state == Game.State.playing; i++) Host.Step();
        Assert.Equal(Game.State.results, game.state);
        Assert.True(game.win);
        Assert.Equal(4, Game.floorsPlayable);           // a floor was added after the first wave
        Assert.Equal(kills + 4, Score.now.kills);
        Assert.True(SceneMeta.completed[8] && SceneMeta.crowned[8]);
        Assert.True(results.gameObject.activeSelf);

        Host.RunFor(2f);
        results.Next();
        Host.RunFor(2f);
        Host.SendMessageTo(results.nextButton.gameObject, "OnClick");   // on to the next stage's shop
        Assert.Equal(9, Game.stage);
        Assert.Equal(Game.State.shop, game.state);
        Assert.False(results.gameObject.activeSelf);
        Assert.Empty(Host.Exceptions);
    }

    static SkipRetryButton SkipRetry(Results results, Wipe wipe, SecondConfirm confirm, bool skip)
    {
        SkipRetryButton b = CastleFixture.Add<SkipRetryButton>(skip ? "SkipStage" : "RetryNight", results.transform);
        b.results = results;
        b.wipe = wipe;
        b.secondConfirm = confirm;
        b.skip = skip;
        return b;
    }

    // Job 9 and the results' buttons: after a lost night, pause freezes time; skipping the stage
    // without the evilness offers the purchase; with it, retrying the night and skipping the stage
    // each cost 5 and restart the Game scene.
    [Fact]
    public void AfterALostNightPauseThenSkipOrRetryForEvilness()
    {
        CastleFixture f = CastleFixture.Build();
        Results results = NightTests.NightScene(f);
        HeroTests.PrincessAtMachine(f);
        f.game.state = Game.State.playing;
        SceneMeta.completed[8] = false;
        Wipe wipe = null;
        SecondConfirm confirm = null;
        SkipRetryButton skip = null, retry = null;
        PauseButton pause = null;
        Host.BuildScene(() =>
        {
            wipe = CastleFixture.Add<Wipe>("Wipe");
            confirm = CastleFixture.BuildSecondConfirm();
            skip = SkipRetry(results, wipe, confirm, true);
            retry = SkipRetry(results, wipe, confirm, false);

            pause = CastleFixture.Add<PauseButton>("PauseButton");
            pause.pauseGroup = CastleFixture.New("PauseGroup");
            PauseButton_Exit resume = CastleFixture.Add<PauseButton_Exit>("Resume", pause.pauseGroup.transform);
            resume.pauseGroup = pause.pauseGroup;
            resume.challengeDebriefGroup = CastleFixture.New("Debrief", resume.transform).transform;
            resume.evilsteinHead = CastleFixture.New("Head", resume.transform).transform;
            pause.pauseGroup.SetActive(false);
        });
        Host.Step();

        pause.OnClick();
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Game.paused);
        Host.SendMessageTo(pause.pauseGroup.transform.Find("Resume").gameObject, "OnClick");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Game.paused);

        Game.Lose();
        Assert.Equal(Game.State.results, f.game.state);
        Game.evilness = globalData.Encryptnum(3);
        globalData.secondConfirm = "true";
        skip.OnClick();   // short of evilness: the purchase is offered, nothing else happens
        Assert.True(confirm.gameObject.activeSelf);
        Assert.Equal("iappack6", confirm.OkButton.purchaseID);
        Assert.Equal(8, Game.stage);
        Assert.Equal(3, globalData.Decryptionnum(Game.evilness));

        Game.evilness = globalData.Encryptnum(12);
        Game.night = 0;
        Score.now.floors = 5;
        retry.OnClick();
        Assert.Equal(7, globalData.Decryptionnum(Game.evilness));
        Assert.Equal(0, Game.nightRetry);
        Assert.Equal(5 - Game.floorsPlayable, Score.now.floors);
        Assert.False(results.gameObject.activeSelf);

        skip.OnClick();
        Assert.Equal(2, globalData.Decryptionnum(Game.evilness));
        Assert.True(SceneMeta.completed[8]);
        Assert.Equal(9, Game.stage);
        Host.RunFor(1f);   // the wipe covers the screen, then the Game scene loads again
        Assert.Equal("Game", Application.loadedLevelName);
        Assert.Empty(Host.Exceptions);
    }

    // Retry from the results (saved first), and retry from the pause menu while time is stopped:
    // both reload the Game scene.
    [Fact]
    public void RetryFromTheResultsOrFromThePauseMenuReloadsTheGameScene()
    {
        foreach (bool fromPause in new[] { false, true })
        {
            CastleFixture f = CastleFixture.Build();
            Results results = NightTests.NightScene(f);
            Wipe wipe = null;
            GameObject button = null;
            Host.BuildScene(() =>
            {
                wipe = CastleFixture.Add<Wipe>("Wipe");
                if (fromPause)
                {
                    PauseRetryButton retry = CastleFixture.Add<PauseRetryButton>("PauseRetry");
                    retry.wipe = wipe;
                    retry.restartWarning = CastleFixture.New("RestartWarning", retry.transform);
                    button = retry.gameObject;
                }
                else
                {
                    RetryButton retry = CastleFixture.Add<RetryButton>("Retry", CastleFixture.New("RetryGroup").transform);
                    retry.wipe = wipe;
                    retry.results = results;
                    retry.retryIcon = CastleFixture.Add<UISprite>("RetryIcon", retry.transform);
                    retry.retryNightGroup = CastleFixture.New("RetryNight", retry.transform);
                    button = retry.gameObject;
                }
            });
            Host.Step();
            if (fromPause) Time.timeScale = 0;   // the pause group stops time
            Host.SendMessageTo(button, "OnClick");
            Assert.Equal(1f, Time.timeScale);
            Host.RunFor(1f);
            Assert.Equal("Game", Application.loadedLevelName);
            Assert.Empty(Host.Exceptions);
        }
    }

    // Job 9, short of evilness: buying powerup stock closes the store and shows the not-enough
    // popup with time stopped; a recapture offers the evilness pack instead of sending the monkey.
    [Fact]
    public void ShortOfEvilnessStockAndRecaptureOfferTheStoreInstead()
    {
        CastleFixture f = CastleFixture.Build();
        NightTests.NightScene(f);
        Princess p = HeroTests.PrincessAtMachine(f);
        f.game.state = Game.State.playing;
        Popup popup = null;
        SecondConfirm confirm = null;
        PowerupStoreCloseButton close = null;
        PowerupBuyButton buy = null;
        Host.BuildScene(() =>
        {
            close = CastleFixture.Add<PowerupStoreCloseButton>("Close", null, "PowerupStoreCloseButton");
            close.powerupStore = CastleFixture.New("PowerupStore");
            close.powerupShelf = CastleFixture.New("PowerupShelf").transform;
            close.currencies = CastleFixture.New("Currencies").transform;
            close.purchasedSpinner = CastleFixture.New("Spinner");
            buy = CastleFixture.Add<PowerupBuyButton>("Buy", close.powerupStore.transform);
            buy.powerup = Powerup.doomsday; buy.count = 1; buy.cost = 10;
            popup = CastleFixture.BuildPopup(null);
            confirm = CastleFixture.BuildSecondConfirm();
        });
        Host.Step();
        Game.evilness = globalData.Encryptnum(4);
        PowerupStocks.stocks[(int)Powerup.doomsday] = 0;
        Host.SendMessageTo(buy.gameObject, "OnClick");
        Assert.Equal(0, PowerupStocks.stocks[(int)Powerup.doomsday]);
        Assert.False(close.powerupStore.activeSelf);
        Assert.True(popup.gameObject.activeSelf && popup.buttonGroups[(int)Popup.Show.evilness].activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Time.timeScale = 1;

        RecaptureButton recapture = UnityEngine.Object.FindObjectOfType(typeof(RecaptureButton)) as RecaptureButton;
        recapture.secondConfirm = confirm;
        globalData.secondConfirm = "true";
        p.GetComponent<Goal>().Grab(HeroTests.Hero(new Coords(6, 2)));   // the button shows when she is carried off
        Host.SendMessageTo(recapture.gameObject, "OnClick");
        Assert.True(confirm.gameObject.activeSelf);
        Assert.Equal("iappack5", confirm.OkButton.purchaseID);
        Assert.False(UnityEngine.Object.FindObjectOfType(typeof(FlyingMonkey)));
        Assert.Equal(4, globalData.Decryptionnum(Game.evilness));
        Assert.Empty(Host.Exceptions);
    }
}
