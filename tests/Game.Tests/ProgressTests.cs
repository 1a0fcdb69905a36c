/*
 * Exercises stage select, the progress save file and the lock rules, all held in static state on
 * SceneMeta, Game, TrapShelf, Challenge, PowerupStocks and Score. The constructor points
 * GAME_DATA_DIR at a per-process temp folder, resets the host, deletes the save file and prefs,
 * then loads, so every test starts from a new game. Save tests set values with SetProgress,
 * persist them, cut or rewrite the file's bytes, reload, and compare the nine numbers from
 * Progress. Stage-select tests build a title screen with a stage grid and click its icons.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;
using static CastleFixture;

// Jobs 2 and 3: stage select with its locks and starting a stage; saving and loading progress,
// reset data, and the sound and music toggles. Plus the lock rules and the save's error paths.
public class ProgressTests
{
    public ProgressTests()
    {
        // The folder name includes the process id, so separate test processes do not share one
        // save file.
        string dir = Path.Combine(Path.GetTempPath(), "progress-tests-" + Environment.ProcessId);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
        Host.Reset();
        File.Delete(Persistent.path);
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
        // Loading after the file was deleted gives the new-game defaults that the tests compare
        // against.
        Persistent.Load(false, 0, 0, 0, 0);
    }

    // Fills the empty inspector fields of the engine and widget types, as the scene would.
    static T Wire<T>(T c) where T : Component
    {
        // Only public instance fields are filled. The `as UnityEngine.Object` cast plus the
        // implicit bool skips any field that already holds a live object. Each unset field of the
        // five listed types gets a new object named after the field, and fields of any other type
        // are left unchanged.
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (f.GetValue(c) as UnityEngine.Object) continue;
            if (f.FieldType == typeof(GameObject)) f.SetValue(c, new GameObject(f.Name));
            if (f.FieldType == typeof(Animation)) f.SetValue(c, Add<Animation>(f.Name));
            if (f.FieldType == typeof(Camera)) f.SetValue(c, Add<Camera>(f.Name));
            if (f.FieldType == typeof(UISprite)) f.SetValue(c, Add<UISprite>(f.Name));
            if (f.FieldType == typeof(UILabel)) f.SetValue(c, Add<UILabel>(f.Name));
        }
        return c;
    }

    static Audio MakeAudio()
    {
        GameObject a = new GameObject("Audio");
        a.AddComponent<AudioSource>();
        Add<AudioSource>("MusicSource", a.transform);
        // The Audio component is added last, after its own AudioSource and the MusicSource child
        // already exist.
        return a.AddComponent<Audio>();
    }

    // The title screen's stage grid (what ChapterSelect.StageSelect opens) for a chapter.
    static Transform StageGrid(int chapter)
    {
        MakeAudio();
        Host.BuildScene(() =>
        {
            Wire(Add<TitleScreen>("TitleScreen")).wipe = Add<Wipe>("Wipe");
            GameObject icon = new GameObject("StageIcon");
            Add<Animation>("anim", icon.transform).gameObject.AddComponent<AnimationIntroToLoop>();
            icon.AddComponent<StageIcon>().completed = New("Completed", icon.transform);   // the marker, cloned with each icon
            Wire(icon.GetComponent<StageIcon>());
            GameObject grid = new GameObject("StageSelectGroup");
            // The grid is inactive while its icon prefab and ChapterSelect.chapter are set, and is
            // only activated afterwards. Its components therefore start with the chapter already
            // chosen.
            grid.SetActive(false);
            grid.AddComponent<StageSelectGroup>().stageIconProto = Host.MakePrefab(icon);
            ChapterSelect.chapter = chapter;
            grid.SetActive(true);
        });
        // One frame lets the grid fill in its icons before the caller reads its children.
        Host.Step();
        return GameObject.Find("StageSelectGroup").transform;
    }

    static void RunUntil(Func<bool> done)
    {
        // Gives up after 300 frames without failing; the caller's own assertion reports the
        // timeout.
        for (int i = 0; i < 300 && !done(); i++) Host.Step();
    }

    // ---- job 2 ----
    [Fact]
    public void StageSelect_LockedStageDoesNotStart_CompletedOneOpensTheNext()
    {
        // Only the LoadingScreen level gets a component when it loads; other levels load empty.
        Host.LevelBuilder = level => { if (level == "LoadingScreen") Add<LoadingScreen>("LoadingScreen"); };
        Transform grid = StageGrid(0);
        // With nothing completed, stage 1 is locked, so the click loads no level and
        // loadedLevelName stays empty.
        grid.GetChild(1).SendMessage("OnClick");
        Host.Run(60);
        Assert.Equal("", Application.loadedLevelName);

        // Completing stage 0 opens stage 1, so the same click now goes through loading to the Game
        // level with Game.stage set to 1.
        SceneMeta.completed[0] = true;
        grid.GetChild(1).SendMessage("OnClick");
        RunUntil(() => Application.loadedLevelName == "Game");
        Assert.Equal("Game", Application.loadedLevelName);
        Assert.Equal(1, Game.stage);
    }

    [Fact]
    public void StageSelect_MarksOnlyTheCompletedStages()
    {
        SceneMeta.completed[0] = true;
        Transform grid = StageGrid(0);
        Assert.True(grid.GetChild(0).GetComponent<StageIcon>().completed.activeSelf);
        Assert.False(grid.GetChild(1).GetComponent<StageIcon>().completed.activeSelf);   // open, not completed
        Assert.False(grid.GetChild(2).GetComponent<StageIcon>().completed.activeSelf);   // locked
    }

    // ---- job 3 ----
    static void SetProgress(int shekels, int spaces, int stock)
    {
        // One chained assignment sets all three flags to shekels > 0, so a positive value gives 2
        // completed and 1 crowned, and 0 clears them.
        SceneMeta.completed[0] = SceneMeta.crowned[0] = SceneMeta.completed[1] = shekels > 0;
        Game.shekels = globalData.Encryptnum(shekels);
        TrapShelf.spaces = spaces;
        Challenge.challengeProg[3] = stock;
        // The same number goes to challenge progress 3 and to powerup stock slot 1.
        PowerupStocks.stocks[1] = stock;
        Score.all = shekels > 0 ? new Score.Scores { kills = 23, nights = 9, floors = 4 } : new Score.Scores();
    }

    static int[] Progress()
    {
        // The nine values, in order: completed count, crowned count, decrypted shekels, trap-shelf
        // spaces, challenge progress 3, powerup stock 1, kills, nights and floors.
        return new[] { SceneMeta.countCompleted, SceneMeta.countCrowned, globalData.Decryptionnum(Game.shekels),
            TrapShelf.spaces, Challenge.challengeProg[3], PowerupStocks.stocks[1], Score.all.kills, Score.all.nights, Score.all.floors };
    }

    [Fact]
    public void Progress_SavedAndLoadedBack_ResetDataClearsIt()
    {
        SetProgress(4321, 6, 3);
        TrapMeta.Purchase(TrapType.FireballCannon);               // saves
        MemoryStream purchases = new MemoryStream();
        BinaryWriter w = new BinaryWriter(purchases);
        w.Write(false);
        foreach (int stock in new[] { 0, 0, 0, 0, 1, 0, 0, 0 }) w.Write(stock);   // the doubler owned
        IAP.Read(new BinaryReader(new MemoryStream(purchases.ToArray())));
        // The account id is set just before Save, so it is written to the file and checked after
        // loading.
        Persistent.aid = "acc-1";
        Persistent.Save();

        // Every value is overwritten and the id reset to "none", so the expected numbers can only
        // come from the file that Load reads.
        SetProgress(0, 5, 0);
        Persistent.aid = "none";
        Persistent.Load(false, 0, 0, 0, 0);
        Assert.Equal(new[] { 2, 1, 4321, 6, 3, 3, 23, 9, 4 }, Progress());
        Assert.True(TrapMeta.IsPurchased(TrapType.FireballCannon) && IAP.hasDoubler);
        Assert.Equal("acc-1", Persistent.aid);

        MakeAudio();
        // Reset data brings back the defaults (1000 shekels, 4 spaces, everything else 0) and
        // drops the trap purchase, but keeps the account id "acc-1".
        Add<ResetDataButton>("Reset").SendMessage("OnClick");
        Persistent.Load(false, 0, 0, 0, 0);
        Assert.Equal(new[] { 0, 0, 1000, 4, 0, 0, 0, 0, 0 }, Progress());
        Assert.False(TrapMeta.IsPurchased(TrapType.FireballCannon));
        Assert.Equal("acc-1", Persistent.aid);
    }

    [Fact]
    public void SoundAndMusicToggles_KeepTheirSettingAcrossARestart()
    {
        // Checks that the Audio component exists, through Unity's bool conversion, and that sound
        // and music both start on.
        Assert.True(MakeAudio() && Audio.soundOn && Audio.musicOn);     // a new install plays both
        GameObject button = new GameObject("Sound");
        // The button is kept inactive until its key, type and sprite are set, so its start-up runs
        // with them in place.
        button.SetActive(false);
        TogglePrefButton sound = button.AddComponent<TogglePrefButton>();
        sound.key = "sound";
        sound.type = TogglePrefButton.Type.sound;
        button.AddComponent<UISprite>();
        button.SetActive(true);
        sound.SendMessage("OnClick");
        Assert.False(Audio.soundOn);

        // Host.Reset followed by a new Audio stands for a restart: the sound setting read back
        // stays off and music stays on.
        Host.Reset();
        MakeAudio();
        Assert.False(Audio.soundOn);
        Assert.True(Audio.musicOn);
    }

    // ---- the save's error paths ----
    [Fact]
    public void MissingSave_IsANewGame_ShortSave_KeepsWhatItHolds()
    {
        SetProgress(4321, 6, 3);
        File.Delete(Persistent.path);
        Persistent.Load(false, 0, 0, 0, 0);
        // A missing file loads as a new game with the same defaults as a reset.
        Assert.Equal(new[] { 0, 0, 1000, 4, 0, 0, 0, 0, 0 }, Progress());

        SetProgress(4321, 6, 3);
        Persistent.Save();
        byte[] file = File.ReadAllBytes(Persistent.path);
        // The last 6 bytes are removed. Everything before them loads as saved, and powerup stock
        // slot 1 comes back as 0.
        File.WriteAllBytes(Persistent.path, file[..(file.Length - 6)]);   // cut inside the powerup stocks
        Persistent.Load(false, 0, 0, 0, 0);
        Assert.Equal(new[] { 2, 1, 4321, 6, 3, 0, 23, 9, 4 }, Progress());
    }

    [Fact]
    public void OlderSave_WithFewerStagesAndNoStocks_Loads()
    {
        SetProgress(4321, 6, 3);
        Persistent.Save();
        byte[] file = File.ReadAllBytes(Persistent.path);
        // The offset just past the completed flags, by the file layout the test assumes: the aid's
        // length plus one, then one byte per stage.
        int stages = Persistent.aid.Length + 1 + SceneMeta.completed.Length;
        MemoryStream old = new MemoryStream();
        // The rebuilt file drops the last completed byte, the last crowned byte and the final 12
        // bytes. Load(true, ..., 1) then reads this shorter layout, and the stocks come back as 0.
        old.Write(file, 0, stages - 1);                                   // completed without the last stage
        old.Write(file, stages, SceneMeta.crowned.Length - 1);            // crowned likewise
        old.Write(file, stages + SceneMeta.crowned.Length, file.Length - stages - SceneMeta.crowned.Length - 12);
        File.WriteAllBytes(Persistent.path, old.ToArray());
        Persistent.Load(true, 0, 0, 0, 1);
        Assert.Equal(new[] { 2, 1, 4321, 6, 3, 0, 23, 9, 4 }, Progress());
    }

    // ---- the lock rules ----
    [Fact]
    public void Locks_NextStageOnCompletion_ExpertStagesAndChaptersOnCrowns()
    {
        // With nothing done, stage 0 is open, stage 1 is locked, and so are chapter 1 and its
        // first stage, 15.
        Assert.False(SceneMeta.StageLocked(0));
        Assert.True(SceneMeta.StageLocked(1));
        Assert.True(SceneMeta.ChapterLocked(1) && SceneMeta.StageLocked(15));
        // Completing stages 0 to 11 makes 12 the expert stage (11 and 60 are not), but 12 stays
        // locked while there are no crowns.
        for (int i = 0; i < 12; i++) SceneMeta.completed[i] = true;
        Assert.True(SceneMeta.IsExpert(12) && !SceneMeta.IsExpert(11) && !SceneMeta.IsExpert(60));
        Assert.True(SceneMeta.StageLocked(12));

        Game.stage = 7;
        // Eight crowns open expert stage 12; stage 13 stays locked and reports 10 crowns needed.
        for (int i = 0; i < 8; i++) SceneMeta.crowned[i] = true;
        Assert.True(SceneMeta.ExpertLevelUnlocked());
        Assert.False(SceneMeta.StageLocked(12));
        Assert.True(SceneMeta.StageLocked(13));
        Assert.Equal(10, SceneMeta.CrownsNeededForExpertLevel(13));
        Assert.True(SceneMeta.ChapterLocked(1));

        // Crowns 8 and 9 make 10 in chapter 0. That opens chapter 1 and stages 13 and 15, while
        // stage 16 waits for 15 to be completed and chapters 2 and 4 stay locked.
        for (int i = 8; i < 10; i++) SceneMeta.crowned[i] = true;
        Assert.False(SceneMeta.ChapterLocked(1) || SceneMeta.StageLocked(15) || SceneMeta.StageLocked(13));
        Assert.True(SceneMeta.StageLocked(16) && SceneMeta.ChapterLocked(2) && SceneMeta.ChapterLocked(4));
        Assert.Equal(10, SceneMeta.CrownsInChapter(0));

        SceneMeta.CompleteAll();
        Assert.False(SceneMeta.StageLocked(59) || SceneMeta.ChapterLocked(4) || SceneMeta.StageLocked(60));
    }

    [Fact]
    public void Chapters_FifteenStages_EndOfChapterGoesToTheNext()
    {
        // Fifteen stages make a chapter: 14 maps to 0, 15 to 1, 59 to 3, and 60 to 4.
        // StageInChapter(32, 2) is 32 - 30 = 2.
        Assert.Equal(new[] { 0, 1, 3, 4 }, new[] { SceneMeta.GetChapter(14), SceneMeta.GetChapter(15), SceneMeta.GetChapter(59), SceneMeta.GetChapter(60) });
        Assert.Equal(2, SceneMeta.StageInChapter(32, 2));
        // 29 is the last stage of chapter 1. -1, 28 and 60 are not chapter ends.
        Assert.True(SceneMeta.IsEndOfChapter(29));
        Assert.False(SceneMeta.IsEndOfChapter(-1) || SceneMeta.IsEndOfChapter(28) || SceneMeta.IsEndOfChapter(60));
    }
}
