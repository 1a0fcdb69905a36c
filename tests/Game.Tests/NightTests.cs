/*
 * Builds the objects a night's end touches, then drives Game through a win, a loss, a floor added
 * mid-night and a spawner group. NightScene sets every reference Game and Results read on f.game
 * and returns the Results. Night adds the princess and puts the game in a playing night from floor
 * 3 to floor 4, resetting the static per-stage flags first. Win and loss are then set off by
 * Game.ReportWaveComplete or by moving a carrier out of the castle, and Results is walked forward
 * by running time and calling Next.
 */
using UnityEngine;
using Xunit;

// Job 4: a night ends won (all floors, waves cleared) or lost (princess carried out), with the
// results screen, the save and the end-of-night sweep.
public class NightTests
{
    // What the Game scene holds around the castle for a night's end: the stage's SceneMeta with its
    // spawn controller, HUD animations, recapture button, wave meter, and the results screen with
    // its challenge debrief (each named child the code finds).
    public static Results NightScene(CastleFixture f)
    {
        Game g = f.game;
        Results results = null;
        Host.BuildScene(() =>
        {
            g.sceneMeta = CastleFixture.Add<SceneMeta>("SceneMeta");
            SpawnController sc = CastleFixture.Add<SpawnController>("SpawnController");
            // The spawn controller is disabled, so no hero appears unless a test starts spawning
            // itself, as the group test does with BeginSpawning.
            sc.enabled = false;
            // It goes in the night stage's slot, the one GetActiveController(Game.stageNight)
            // returns later.
            g.sceneMeta.spawnControllers[Game.stageNight] = sc;
            g.ingameEnabler = CastleFixture.Add<Enabler>("IngameEnabler");
            // With an empty toEnable list the enabler has nothing to switch on.
            g.ingameEnabler.toEnable = new GameObject[0];
            g.stageEndTint = CastleFixture.New("StageEndTint");
            g.powerupTray = CastleFixture.Add<Animation>("PowerupTray");
            g.metagameCurrency = CastleFixture.Add<Animation>("MetagameCurrency");
            g.ingameCurrency = CastleFixture.Add<Animation>("IngameCurrency");
            // There are four music slots, all left null.
            g.music = new AudioClip[4];

            WaveMeter wm = CastleFixture.Add<WaveMeter>("WaveMeter");
            wm.gameObject.AddComponent<Animation>();
            wm.knight = CastleFixture.New("Knight", wm.transform).transform;
            wm.knightAnim = CastleFixture.Add<Animation>("KnightAnim", wm.transform);
            wm.bar = CastleFixture.Add<UISprite>("Bar", wm.transform).transform;
            wm.waveCountdown = CastleFixture.Add<UILabel>("Countdown", wm.transform);
            wm.finalWave = CastleFixture.New("FinalWave", wm.transform);
            // The wave meter shares the game's SceneMeta.
            wm.sceneMeta = g.sceneMeta;
            g.waveMeter = wm;

            Transform group = CastleFixture.New("RecaptureGroup").transform;
            CastleFixture.Add<UILabel>("Label", group);
            RecaptureButton rb = CastleFixture.Add<RecaptureButton>("RecaptureButton", group);
            rb.gameObject.AddComponent<BoxCollider>();
            rb.animation = rb.gameObject.AddComponent<Animation>();

            results = CastleFixture.Add<Results>("Results");
            Transform r = results.transform;
            results.banner = CastleFixture.Add<UISprite>("Banner", r);
            results.masterLevelUnlocked = CastleFixture.New("MasterLevelUnlocked", r);
            results.retryButtonGo = CastleFixture.New("Retry", r);
            results.exitButton = CastleFixture.New("Exit", r);
            results.continueButton = CastleFixture.New("Continue", r);
            results.nextButtonGo = CastleFixture.New("NextGroup", r);
            results.nextButton = CastleFixture.Add<NextButton>("Next", results.nextButtonGo.transform);
            results.nextButton.winIcon = CastleFixture.Add<UISprite>("Win", results.nextButton.transform);
            results.nextButton.loseIcon = CastleFixture.Add<UISprite>("Lose", results.nextButton.transform);
            results.nextButton.skipStageGroup = CastleFixture.New("SkipStage", r);
            results.nextButton.results = results;
            // Each of the five result panels gets the same set of labels.
            foreach (string panel in new[] { "CampLose", "CampWinCrown", "CampWinNoCrown", "EndlessWin", "EndlessLose" })
            {
                Transform p = CastleFixture.New(panel, r).transform;
                foreach (string label in new[] { "StageHeaderGroup/Stage_Label", "HerosSlain_Label", "Floor_Label", "HerosSlainNumber_Label",
                    "LowGroupWin/NightBonus/NightBonusLabel", "LowGroupWin/NightBonus/NightBonusCount", "LowGroupWin/PrincessBonus/PrincessBonusCount",
                    "LowGroupWin/LowGroupWin_AnimGRP/RandomGroup/RandomBonusAmount", "LowGroupWin/LowGroupWin_AnimGRP/CrownBonusAmount" })
                {
                    // Each path is walked one name at a time from the panel, taking an existing
                    // child or making one, so shared prefixes are built once: the
                    // LowGroupWin/NightBonus made for NightBonusLabel is reused for
                    // NightBonusCount.
                    Transform at = p;
                    string[] parts = label.Split('/');
                    for (int i = 0; i < parts.Length; i++)
                        at = at.Find(parts[i]) ?? CastleFixture.New(parts[i], at).transform;
                    // Only the last name of each path gets a UILabel, and only if it has none yet.
                    if (!at.GetComponent<UILabel>()) at.gameObject.AddComponent<UILabel>();
                }
                // The Intro clip lasts 1.5 s and clamps on its last frame, so the tests' 2 s runs
                // outlast it and the panel stays in its shown pose.
                AnimationClip intro = new AnimationClip();
                intro.name = "Intro";
                intro.length = 1.5f;
                intro.wrapMode = WrapMode.ClampForever;
                p.gameObject.AddComponent<Animation>().clip = intro;   // played when the panel shows
                // Panels start inactive, and the tests read activeSelf to tell which one Results
                // opened.
                p.gameObject.SetActive(false);
            }
            // The panels are found by name under Results, so these names must match the list
            // above.
            results.campLose = r.Find("CampLose");
            results.campWinCrown = r.Find("CampWinCrown");
            results.campWinNoCrown = r.Find("CampWinNoCrown");
            results.endlessWin = r.Find("EndlessWin");
            results.endlessLose = r.Find("EndlessLose");

            ChallengeDebrief debrief = CastleFixture.Add<ChallengeDebrief>("ChallengeDebrief", r);
            debrief.gameObject.AddComponent<Animation>();
            CastleFixture.Add<UILabel>("ToDoomsLabel", debrief.transform);
            // There are three bars, one for each entry of Challenge.challengeActive.
            debrief.bars = new ChallengeDebriefBar[3];
            for (int i = 0; i < 3; i++)
            {
                ChallengeDebriefBar bar = CastleFixture.Add<ChallengeDebriefBar>("Bar" + i, debrief.transform);
                bar.gameObject.AddComponent<Animation>();
                bar.descr = CastleFixture.Add<UILabel>("Descr", bar.transform);
                bar.icon = CastleFixture.Add<UISprite>("Icon", bar.transform);
                bar.check = CastleFixture.Add<UISprite>("Check", bar.transform);
                bar.check2 = CastleFixture.Add<UISprite>("Check2", bar.transform);
                bar.skipButton = CastleFixture.New("Skip", bar.transform);
                CastleFixture.New("EvilnessLabel", bar.transform);
                debrief.bars[i] = bar;
            }
            results.challenge = debrief;
            // Results starts inactive, so its activeSelf shows whether the night's end opened it.
            results.gameObject.SetActive(false);
            g.results = results;
        });
        // One frame runs after the build before the Results is returned.
        Host.Step();
        return results;
    }

    static Results Night(out CastleFixture f, out Princess p)
    {
        f = CastleFixture.Build();
        Results results = NightScene(f);
        p = HeroTests.PrincessAtMachine(f);
        f.game.state = Game.State.playing;
        // The night runs from floor 3 to floor 4, so each test chooses the last wave or an added
        // floor by setting Game.floorsPlayable against floorsAtEnd.
        f.game.floorsAtStart = 3;
        f.game.floorsAtEnd = 4;
        // These statics outlive a test, so they are reset and each night starts ungrabbed,
        // uncompleted and uncrowned.
        Princess.grabbedThisNight = false;
        SceneMeta.completed[Game.stage] = false;
        SceneMeta.crowned[Game.stage] = false;
        return results;
    }

    [Fact]
    public void ClearingTheWaveOnTheLastFloorWinsTheNightWithACrown()
    {
        Results results = Night(out CastleFixture f, out Princess p);
        // With floorsPlayable equal to floorsAtEnd (4), this wave is the last one.
        Game.floorsPlayable = 4;
        int shekels = globalData.Decryptionnum(Game.shekels);

        // ReportWaveComplete returns false because it adds no floor. The win moves Game to
        // results, marks the stage completed and crowned, disables the princess and opens Results
        // in its challenge animation.
        Assert.False(Game.ReportWaveComplete());
        Assert.True(f.game.win);
        Assert.Equal(Game.State.results, f.game.state);
        Assert.True(SceneMeta.completed[Game.stage]);
        Assert.True(SceneMeta.crowned[Game.stage]);
        Assert.False(p.enabled);
        Assert.True(results.gameObject.activeSelf);
        Assert.Equal(Results.State.challengeAnim, results.state);

        Host.RunFor(2f);  // the challenge debrief plays, then waits for Continue
        Assert.Equal(Results.State.challenge, results.state);
        // Next leaves the challenge debrief and opens the crown panel.
        results.Next();
        Assert.True(results.campWinCrown.gameObject.activeSelf);
        Host.RunFor(2f);  // the crown bonus is paid, then next / retry / exit show
        Assert.Equal(Results.State.result, results.state);
        // Host.Exceptions gathers whatever was thrown during the frames, so an empty list means
        // the whole sequence ran without throwing.
        Assert.Empty(Host.Exceptions);
        // The crown bonus shows as a rise in the decoded shekel count.
        Assert.True(globalData.Decryptionnum(Game.shekels) > shekels);
        Assert.True(results.nextButtonGo.activeSelf && results.retryButtonGo.activeSelf && results.exitButton.activeSelf);
    }

    [Fact]
    public void AGroupTheSpawnerDrawsSendsItsFirstMemberAtOnce()
    {
        Night(out CastleFixture f, out Princess p);
        Host.BuildScene(() =>
        {
            // The spawner copies from a CharProtos that holds only a SexyKnight prototype, placed
            // at (-3,0) and made a prefab; the other 17 slots stay null.
            CharProtos protos = CastleFixture.Add<CharProtos>("CharProtos");
            protos.protos = new Character[18];
            protos.protos[(int)Character.Type.SexyKnight] = HeroTests.Hero(new Coords(-3, 0));
            Host.MakePrefab(protos.protos[(int)Character.Type.SexyKnight].gameObject);
        });
        // delayMin and delayMax are both 3, which fixes the spawner's first delay at 3 s.
        Spawner door = new Spawner { loc = SpawnerLoc.Door, delayMin = 3, delayMax = 3 };
        // A group of two with 10 s between members: the first leaves at once, and the second would
        // need 10 s more.
        door.enemies.Add(new Enemy { type = Character.Type.SexyKnight, isGroup = true, groupCount = 2, groupDelay = 10 });
        Rank rank = new Rank();
        rank.spawners.Add(door);
        Wave wave = new Wave();
        wave.ranks.Add(rank);
        SpawnController sc = f.game.sceneMeta.GetActiveController(Game.stageNight);
        sc.waves.Add(wave);
        // A delayStart of 0 starts the waves with no lead-in.
        sc.delayStart = 0;
        f.game.sceneMeta.BeginSpawning(Game.stageNight);
        Host.RunFor(4.5f);   // the spawner's first delay of 3 s, then the group's first knight
        // 4.5 s is past the 3 s delay but short of 3 + 10 s, so exactly one knight is counted.
        Assert.Equal(1, Character.Count);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void AWaveClearedBeforeTheLastFloorAddsAFloor()
    {
        Night(out CastleFixture f, out Princess p);
        // floorsPlayable of 3 is below floorsAtEnd of 4, so ReportWaveComplete adds a floor,
        // returns true, and the night goes on.
        Game.floorsPlayable = 3;
        Assert.True(Game.ReportWaveComplete());
        Assert.Equal(4, Game.floorsPlayable);
        Assert.Equal(Game.State.playing, f.game.state);
    }

    [Fact]
    public void AHeroCarryingThePrincessOutOfTheCastleLosesTheNight()
    {
        Results results = Night(out CastleFixture f, out Princess p);
        Character hero = HeroTests.Hero(new Coords(4, 2));
        p.GetComponent<Goal>().Grab(hero);
        // While the carrier is still inside the castle, the night stays in play.
        Host.Step();
        Assert.Equal(Game.State.playing, f.game.state);

        // The carrier is moved two wall widths left of floor (2,0)'s center, out of the castle,
        // and one frame later the night is lost.
        hero.transform.position = Castle.GetFloorCenter(new Coords(2, 0)) + new Vector3(-2 * Castle.wallWidth, 0, 0);
        Host.Step();
        Assert.False(f.game.win);
        Assert.Equal(Game.State.results, f.game.state);
        Assert.False(SceneMeta.completed[Game.stage]);
        Assert.True(results.gameObject.activeSelf);
        Host.RunFor(2f);
        // After the debrief's 2 s, Next shows the campaign lose panel.
        results.Next();
        Assert.True(results.campLose.gameObject.activeSelf);
    }
}
