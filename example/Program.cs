// The start: loads the first level (the one with DeviceSetup), builds each level the code loads from the
// objects the code names for it, steps frames and prints what happens. It walks the boot chain to the
// title screen, presses Start, opens stage select, tries a locked stage and starts an open one.
// Settings: GAME_DATA_DIR (save folder), GAME_SERVER_URL (the game-server stand-in; without it the
// server calls fail as the code handles them).
using System;
using System.Reflection;
using UnityEngine;
using BrivoRix.Unity3d;

static class Program
{
    /// <summary>
    /// Every wait goes through Until, so a step that never comes ends the run with a
    /// TimeoutException naming the current level; reaching the end returns 0.
    /// </summary>
    static int Main()
    {
        Host.Reset();
        // Assigned before the first LoadLevel so that Boot, like every later level, gets its
        // objects from Build.
        Host.LevelBuilder = Build;
        Application.LoadLevel("Boot");
        // Both conditions are needed: reaching TitleScreen alone does not mean a non-empty aid has
        // been stored, and the login line below prints it.
        Until(() => Application.loadedLevelName == "TitleScreen" && PlayerPrefs.GetString("aid") != "", 600);
        Console.WriteLine("login: aid=" + PlayerPrefs.GetString("aid") + " uid=" + SdkU3d.getPropStr("UIN"));

        ((StartButton)UnityEngine.Object.FindObjectOfType(typeof(StartButton))).SendMessage("OnClick");
        TitleScreen title = (TitleScreen)UnityEngine.Object.FindObjectOfType(typeof(TitleScreen));
        Until(() => title.state == TitleScreen.State.chapterSelect, 600);
        Console.WriteLine("chapter select: chapter " + ChapterSelect.chapter + ", crowns " + SceneMeta.countCrowned + ", stages completed " + SceneMeta.countCompleted);

        ChapterSelect.StageSelect();                       // what a tap on the chapter does
        // A fixed run with no condition checked: the stage icons have to exist by the time grid is
        // read.
        Host.Run(60);
        Transform grid = ChapterSelect.selector.stageSelectGroup.transform;  // icons in stage order
        int open = 0;
        while (open + 1 < 15 && !SceneMeta.StageLocked(ChapterSelect.chapter * 15 + open + 1)) open++;
        Console.WriteLine("stage select: stages 1-" + (open + 1) + " open");
        if (open + 1 < 15)
        {
            // Child open + 1 is the first locked stage, shown to the user as number open + 2.
            grid.GetChild(open + 1).SendMessage("OnClick");
            Host.Run(5);
            Console.WriteLine("tapped locked stage " + (open + 2) + ": still in " + Application.loadedLevelName);
        }
        grid.GetChild(open).SendMessage("OnClick");
        Until(() => Application.loadedLevelName == "Game", 600);
        Console.WriteLine("started stage " + (Game.stage + 1) + " (index " + Game.stage + ") in the Game level");
        return 0;
    }

    /// <summary>
    /// done is checked before each frame and again after the loop, so a condition met on the last
    /// frame still passes.
    /// </summary>
    static void Until(Func<bool> done, int frames)
    {
        for (int i = 0; i < frames && !done(); i++) { Host.Step(); System.Threading.Thread.Sleep(1); }
        if (!done()) throw new TimeoutException("stuck in level " + Application.loadedLevelName);
    }

    // ---- levels: the objects the code names for each ----
    static void Build(string level)
    {
        Console.WriteLine("level loaded: " + level);
        switch (level)
        {
            case "Boot":
                Make<DeviceSetup>("DeviceSetup");
                break;
            case "TitleCard_Mirenix":
                Animation card = Make<Animation>("TitleCard");
                card.Play("TitleCard");
                card.gameObject.AddComponent<TitleCard>();
                break;
            case "UniSDK":
                Make<globalData>("globalData").gameObject.AddComponent<DontDestroy>();
                Make<SdkU3dCallbackMessage>("Cube");
                Make<UniSDKLogin>("UniSDK");
                break;
            case "TitleScreen":
                TitleScreenLevel();
                break;
            case "LoadingScreen":
                Make<LoadingScreen>("LoadingScreen");
                break;
            case "Game":
                // Created inactive: Unity gives a component on an inactive object no Awake until
                // activation, so sceneMeta and wipe are set first.
                Game game = Make<Game>("Game", null, false);
                game.sceneMeta = Make<SceneMeta>("SceneMeta");
                game.wipe = Make<Wipe>("Wipe");
                Make<Control>("Control");
                Make<Touches>("Touches");
                break;
        }
    }

    static void TitleScreenLevel()
    {
        // The audio prototype for Host.MakePrefab: tagged Audio, with an AudioSource on the root
        // and another on a MusicSource child.
        GameObject audio = new GameObject("Audio");
        audio.tag = "Audio";
        audio.AddComponent<AudioSource>();
        new GameObject("MusicSource").AddComponent<AudioSource>().transform.parent = audio.transform;
        audio.AddComponent<Audio>();
        audio.AddComponent<DontDestroy>();
        AudioMaker maker = Make<AudioMaker>("AudioMaker", null, false);
        maker.audioProto = Host.MakePrefab(audio);
        maker.primaryMaker = true;
        maker.gameObject.SetActive(true);

        new GameObject("Main Camera").AddComponent<Camera>().tag = "MainCamera";
        foreach (string anchor in new[] { "BLAnchor", "BRAnchor", "TLAnchor" })     // the GUI's corners
        {
            GameObject a = new GameObject(anchor);
            a.tag = anchor;
            // Corners of a 960 by 640 area centred on the origin: BLAnchor at (-480, -320),
            // BRAnchor at (480, -320), TLAnchor at (-480, 320).
            a.transform.localPosition = new Vector3(anchor == "BRAnchor" ? 480 : -480, anchor == "TLAnchor" ? 320 : -320, 0);
        }
        // Wire gives every empty GameObject, Transform, Animation, Camera, UISprite or UILabel
        // field a child named after the field; the lines below reach touchCollector, chapterSelect
        // and chapterSelectGroup through it.
        TitleScreen title = Wire(Make<TitleScreen>("TitleScreen", null, false));
        // Wipe is not a type Wire fills, so it is set by hand.
        title.wipe = Make<Wipe>("Wipe");
        title.titleScreen_chapter_01_castle.gameObject.AddComponent<AnimationIntroToLoop>().introName = "enable";
        title.titleScreen_chapter_01_castle.GetComponent<AnimationIntroToLoop>().loopName = "idle";
        title.touchCollector.SetActive(false);

        // Placed under the chapterSelect child Wire made, which is switched off further down, so
        // this object is active itself but not in the active hierarchy.
        ChapterSelect select = Make<ChapterSelect>("ChapterSelect", title.chapterSelect);
        select.icons = new Transform[5];
        select.anims = new Animation[5];
        for (int i = 0; i < 5; i++) select.anims[i] = Make<Animation>("chapter" + i, select.gameObject);
        for (int i = 0; i < 5; i++) select.icons[i] = select.anims[i].transform;
        select.chains = new Transform[4];
        for (int i = 0; i < 4; i++) select.chains[i] = new GameObject("chain" + i).transform;
        select.length = 50;
        select.accel = 100;
        ChapterSelectGroup group = Wire(Make<ChapterSelectGroup>("ChapterSelectGroup", title.chapterSelectGroup));
        group.header.gameObject.AddComponent<UISprite>();
        Make<UILabel>("CrownsEarnedLabel", group.unlockedGroup);
        select.chapterSelectGroup = group;
        select.stageSelectGroup = new GameObject("StageSelectGroup");
        select.stageSelectGroup.SetActive(false);
        StageSelectGroup stages = select.stageSelectGroup.AddComponent<StageSelectGroup>();
        // Stage icon prototype: Wire runs after the anim child exists but never looks at children,
        // so anim stays out of StageIcon's fields, which get fresh children named after them.
        GameObject icon = new GameObject("StageIcon");
        Make<Animation>("anim", icon).gameObject.AddComponent<AnimationIntroToLoop>();
        Wire(icon.AddComponent<StageIcon>());
        stages.stageIconProto = Host.MakePrefab(icon);
        // Wired last, after icons, anims, chains and both groups are set: Wire skips fields
        // already holding an object and fills only what remains.
        Wire(select);
        // Both groups are turned off before the TitleScreen object is activated, so it starts with
        // chapter select hidden.
        title.chapterSelect.SetActive(false);
        title.chapterSelectGroup.SetActive(false);
        title.gameObject.SetActive(true);
        Make<StartButton>("StartButton").titleScreen = title;
    }

    /// <summary>
    /// The active state is set before the component is added, so with active false the component
    /// joins an object that is already inactive.
    /// </summary>
    static T Make<T>(string name, GameObject parent = null, bool active = true) where T : Component
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.parent = parent.transform;
        go.SetActive(active);
        return go.AddComponent<T>();
    }

    // Fills the inspector fields still empty with child objects of the engine and widget types, as
    // the scene's inspector wiring would.
    static T Wire<T>(T c) where T : Component
    {
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            // Skips any field holding an engine object; the as cast turns null or a non-engine
            // value into null, which UnityEngine.Object's bool conversion treats as false.
            if (f.GetValue(c) as UnityEngine.Object) continue;
            Type t = f.FieldType;
            // A GameObject field gets a child made with Make<Transform> and stores its gameObject;
            // fields of any other type, such as Wipe, are left as they are.
            if (t == typeof(GameObject)) f.SetValue(c, Make<Transform>(f.Name, c.gameObject).gameObject);
            else if (t == typeof(Transform)) f.SetValue(c, Make<Transform>(f.Name, c.gameObject));
            else if (t == typeof(Animation)) f.SetValue(c, Make<Animation>(f.Name, c.gameObject));
            else if (t == typeof(Camera)) f.SetValue(c, Make<Camera>(f.Name, c.gameObject));
            else if (t == typeof(UISprite)) f.SetValue(c, Make<UISprite>(f.Name, c.gameObject));
            else if (t == typeof(UILabel)) f.SetValue(c, Make<UILabel>(f.Name, c.gameObject));
        }
        return c;
    }
}
