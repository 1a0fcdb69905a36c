/*
 * Runs the game's flow from shop to night to results as a single MonoBehaviour whose State value
 * is advanced partly by FixedUpdate polling Evilstein animations and timers, and partly by
 * callbacks such as FlickerDone, FloorAdded, LeverPulled, Win and Lose. Start picks the castle,
 * background and Evilstein for the stage's chapter and chooses the opening flow. Begin then loads
 * the night's scene additively through LoadCastle, which hands off to Begin2 and then Begin3 to
 * enable spawning and enter the playing state. Outside the first tutorials, each completed wave
 * adds a playable floor until floorsAtEnd would be passed, which calls Win. EndNight then saves
 * and clears pickups, and ToShop advances the stage or night. Static fields hold the stage, night,
 * currencies and chapter flags, and Read and Write serialize part of them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public class Game : MonoBehaviour
{
    /// <summary>
    /// The value FixedUpdate switches on. toShop waits on a timer before opening the shop,
    /// laughStart and nightBegin wait for an Evilstein animation to finish, addingFloors lasts
    /// until FloorAdded has counted floorsPlayable floors, and playing drives the siege launch and
    /// challenge ticks.
    /// </summary>
    public enum State
    {
        toShop,
        shop,
        laughStart,
        laughing,
        nightBegin,
        addingFloors,
        playing,
        results,
        tutorial,
        story,
        waitOnWipe
    };

    /// <summary>
    /// Starting currencies. The static initializers and ResetData pass them through
    /// globalData.Encryptnum, so shekels and evilness are kept in encoded form and must be decoded
    /// before arithmetic, as ShekelPickedUp does.
    /// </summary>
    private const int shekelsInitial = 1000;
    private const int evilnessInitial = 5;
    /// <summary>
    /// Horizontal parallax offset applied in Start for chapter 2 and endless stages.
    /// </summary>
    private const float chap2ParaShift = -50;
    public const int princessBonus = 200;
    /// <summary>
    /// Stage at which a trap shelf that still has four spaces turns the shop into a tutorial; see
    /// isShopTutorial, the toShop case in FixedUpdate, and ToShop.
    /// </summary>
    public const int trapShelfAddStage = 7;

    /// <summary>
    /// Assigned in Awake. The static helpers (screams, Scream, InitializeAI, AddPlayableFloor and
    /// others) dereference it, so they need a live Game.
    /// </summary>
    static public Game game = null;






    //
    // references
    //

    public SceneMeta sceneMeta = null;
    public Castle castle = null;
    public CastleTop castleTop = null;
    public GameObject bottomBlocker = null;
    public Princess princess = null;
    public Princess princess2 = null;
    public Construct screamMachine = null;
    public Construct screamMachine2 = null;
    public Transform background = null;
    public Tutorial tutorial = null;
    public TutorialShop tutorialShop = null;
    public GarbageCan garbageCan = null;
    public GameObject audioBackup = null;
    public Wipe wipe = null;
    public GameObject lightning = null;
    public GameObject lightFlicker = null;
    public GameObject lightFlickerProto = null;
    public Evilstein evilstein = null;
    public SiegeTower siegeTower = null;
    public Results results = null;
    /// <summary>
    /// Reset to false by each siege-stage LoadCastle and set to true once FixedUpdate sends the
    /// tower, so the tower is sent at most once per night.
    /// </summary>
    private bool siegeStarted = false;
    public GameObject metagameRoot = null;
    public Animation dialogue = null;
    public Enabler ingameEnabler = null;
    public Animation powerupTray = null;
    public TrapShelf trapShelf = null;
    public Animation nightHeader = null;
    public Animation ingameCurrency = null;
    public Animation metagameCurrency = null;
    public WaveMeter waveMeter = null;
    public Transform uiRoot = null;
    public Transform shopProto = null;
    public GameObject stageEndTint = null;



    //
    // statics
    //

    static public bool endless = false;
    /// <summary>
    /// Set in Start from chapter3. It makes floors count downward from Castle.floors, and it makes
    /// navigation aim at the ladder instead of the door.
    /// </summary>
    static public bool down = false;
    /// <summary>
    /// Set in Start from chapter4; here it only selects the ocean, castle top and background.
    /// </summary>
    static public bool vacation = false;
    static public int stage = 0;
    /// <summary>
    /// Start overwrites this with -1 and then copies the current stage into it.
    /// </summary>
    public int stageStart = -1;
    /// <summary>
    /// Set by ToShop when it restarts the scene out of a tutorial shop; FixedUpdate then shows the
    /// shop tutorial on stage 5.
    /// </summary>
    static bool comingFromTutorial = false;
    /// <summary>
    /// Cleared by the first ToShop. Once it is false, LoadCastle unloads the previous castle,
    /// because scenes are loaded additively and the old objects would otherwise remain.
    /// </summary>
    private bool onInitialStage = true;
    public int nightStart = 0;
    /// <summary>
    /// -1 means unset; Begin replaces -1 or 0 with nightStart.
    /// </summary>
    static public int night = -1; // night within the stage
    /// <summary>
    /// When this is not -1 at Start, it becomes the night and Score.Initialize is skipped; Start
    /// then puts it back to -1, so a retry applies once.
    /// </summary>
    static public int nightRetry = -1;
    public bool win = false;
    /// <summary>
    /// Scream uses screamCountPerScream, or screamCountPerScreamBeach for a beach princess, when
    /// she is in her machine, and screamCountPerScreamOut otherwise, whether or not she is a beach
    /// princess.
    /// </summary>
    public int screamCountPerScream = 1;
    public int screamCountPerScreamOut = 1;
    public int screamCountPerPickup = 1;
    public int screamCountPerScreamBeach = 30;
    public bool lockScreamAccrual = false;
    /// <summary>
    /// Backing store for the static screams property. Begin2 loads it from scene metadata and
    /// EndNight zeroes it.
    /// </summary>
    public int screamsInternal = 100;
    /// <summary>
    /// LoadCastle sets this to floorsAtStart, and AddPlayableFloor raises it by one until the next
    /// step would pass floorsAtEnd.
    /// </summary>
    static public int floorsPlayable = 3;
    public int floorsAtStart = 3;
    public int floorsAtEnd = 6;
    /// <summary>
    /// Counts floors raised during addingFloors; FloorAdded compares it with floorsPlayable.
    /// </summary>
    private int floorsAdded = 0;
    public int shekelCountPerPickup = 1;
    static public int shekels = globalData.Encryptnum(shekelsInitial);
    static public int evilness = globalData.Encryptnum(evilnessInitial);
    /// <summary>
    /// Doubles the shekels per pickup (see ShekelPickedUp). Write persists it and ResetData turns
    /// it back on.
    /// </summary>
    static public bool shekelPickupDoubler = true;
    public UILabel shekelCounter = null;
    public Transform explosionProto = null;
    public Transform explosionBombMinionProto = null;
    public AudioClip[] music = null;
    public AudioClip shopMusic = null;
    static public bool playerAuthenticated = false;
    public GameObject randomizeShelfButton = null;
    public TrapMeta trapMeta = null;
    public GameObject stageOcean = null;
    public Game.State state = State.toShop;
    /// <summary>
    /// When true, LoadCastle takes the same branch as the tutorial, Begin2 jumps straight to Begin3
    /// and playing, and Start clicks the PlayButton at once, which bypasses the shop and the laugh
    /// and lever animations.
    /// </summary>
    public bool skipFlow = true;
    static public bool paused = false;


    public GameObject sparkMinionProtoTESTCRAP = null;

    public Color chapter3EraseColor = Color.white;
    public Color chapter4EraseColor = Color.white;




    //
    // -------------------------------------
    //




    //
    // helper-type functions
    // Use these instead of sniffing stage/nightStart directly.
    //

    // returns NULL if no screamMachine is near the given grid point. Call this method to ensure the machine hasn't been taken ("seized" in my parlance) by a minion.
    public Construct GetScreamMachineNear(int section, int floor)
    {
        // Compares section and floor of each machine's origin. princess2's machine is only checked
        // in chapter 4. Example: with the first machine at section 2, floor 3, a call with (2, 3)
        // returns it and a call with (2, 4) returns null.
        Coords coords = princess.screamMachine.GetOrigin();
        if (Castle.GetSection(coords) == section && coords.y == floor)
            return princess.screamMachine;
        else if (chapter4)
        {
            coords = princess2.screamMachine.GetOrigin();
            if (Castle.GetSection(coords) == section && coords.y == floor)
                return princess2.screamMachine;
        }
        return null;
    }

    // Returns true if every princess is currently in her machine (awake or asleep); returns false otherwise.
    public bool everyPrincessInMachine
    {
        get
        {
            // Outside chapter 4 only the first princess counts.
            return princess.inMachine && (!chapter4 || princess2.inMachine);
        }
    }

    // Pass a princess into GetOtherPrincess and it returns the other princess. Useful when processing boss components that can target one of two princesses.
    public Princess GetOtherPrincess(Princess princess)
    {
        // For princess2 this returns princess. For any other argument it returns princess2 in
        // chapter 4 and null in other chapters.
        return (princess == this.princess2) ? this.princess : chapter4 ? this.princess2 : null;
    }

    // For knowing which princess was seized (after she's been stepped on)
    public Princess seizedPrincess
    {
        get
        {
            // Decides by the first princess alone: if she is in her machine the second is
            // reported, otherwise the first.
            return (princess.inMachine) ? princess2 : princess;
        }
    }

    // Tutorial 0 and 1 -- under standard castle with no ladder, lever, or trap shelf
    public bool isTutorial
    {
        get
        {
            return stage == 0 || stage == 1;
        }
    }
    // Tutorial 2 3 and 4 -- under standard castle with ladder and trapShelf
    public bool isTutorial2
    {
        get
        {
            return (stage == 2 || stage == 3 || stage == 4);
        }
    }
    /// <summary>
    /// True on tutorial stages 2–4, or on the trap-shelf-add stage while the shelf still has four
    /// spaces.
    /// </summary>
    private bool isShopTutorial
    {
        get
        {
            return isTutorial2 || (stage == Game.trapShelfAddStage && TrapShelf.spaces == 4);
        }
    }
    /// <summary>
    /// SceneMeta.GetChapter is zero-based, so chapter1 tests 0, and chapter2 through chapter4 test
    /// 1 to 3.
    /// </summary>
    private bool chapter1
    {
        get { return SceneMeta.GetChapter(stage) == 0; }
    }
    private bool chapter2
    {
        get { return SceneMeta.GetChapter(stage) == 1; }
    }
    public bool chapter3
    {
        get { return SceneMeta.GetChapter(stage) == 2; }
    }
    public bool chapter4
    {
        get { return SceneMeta.GetChapter(stage) == 3; }
    }
    /// <summary>
    /// Index used for scene and metadata lookups: stage plus night. From 70 on it is folded into 68
    /// or 69 by parity, so long endless runs alternate between two entries. Example: stage 60,
    /// night 12 gives 72, then 68; night 13 gives 73, then 69.
    /// </summary>
    public static int stageNight
    {
        get
        {
            int stageNight = Game.stage + Game.night;
            if (stageNight >= 70)
            {
                stageNight = 68 + stageNight % 2;
            }
            return stageNight;
        }
    }

    public static int screams
    {
        get { return game.screamsInternal; }
        set { game.screamsInternal = value; }
    }
    public static int shekelDoublerAdjust
    {
        get { return shekelPickupDoubler ? 2 : 1; }
    }
    /// <summary>
    /// False when no Game exists, using Unity's object truth test.
    /// </summary>
    public static bool playing
    {
        get { return game && game.state == State.playing; }
    }
    #region loading stuff

    /// <summary>
    /// Scratch buffers reused by AddPlayableFloor3 to avoid allocations. dists has one slot per
    /// section index 0–9, so that method assumes no floor has more than ten sections.
    /// </summary>
    static List<Coords> candidates = new List<Coords>(3);
    static float[] dists = new float[10];

    /// <summary>
    /// Coroutine started by Begin. It loads the scene for stageNight additively, rebinds the castle
    /// and machines, and sets the floor range. It then takes one of three branches: tutorial or
    /// skipFlow calls Begin2 at once; chapters 1 and 4 start the laugh and hand over to FixedUpdate
    /// through laughStart; the other chapters start from zero playable floors with a siege or a
    /// drill intro. It finishes with the front door, AI and scoring setup.
    /// </summary>
    IEnumerator LoadCastle()
    {
        PlayChapterMusic();
        if (!this.onInitialStage)
        {
            UnloadCastle();
        }

        string sceneName = SceneMeta.GetSceneName(stageNight);
        print("LOADING SCENE: " + sceneName);
        // Yielding until the load completes is required, because the FindObjectOfType and tag
        // lookups below only see the new scene's objects afterwards.
        yield return Application.LoadLevelAdditiveAsync(sceneName);

        castle = FindObjectOfType(typeof(Castle)) as Castle;
        Princess.grabbedThisNight = false;

        GameObject[] machines = GameObject.FindGameObjectsWithTag("ScreamMachine");
        // Machines are taken in FindGameObjectsWithTag order. Chapter 4 needs at least two tagged
        // machines.
        screamMachine = machines[0].GetComponent<Construct>();
        if (chapter4)
        {
            screamMachine2 = machines[1].GetComponent<Construct>();
            Jive.Show(screamMachine2.transform, true);
            princess2.gameObject.SetActive(true);
            princess2.screamMachine = this.screamMachine2;
            princess2.machine = this.screamMachine2.animation;
            princess2.ReturnToMachine();
            princess2.Show(true);
        }
        Jive.Show(screamMachine.transform, true);
        princess.screamMachine = this.screamMachine;
        princess.machine = this.screamMachine.animation;
        princess.ReturnToMachine();
        PrincessShield.activated = false;
        if (chapter1 || chapter4)
            princess.Show(true);

        // Floor range for this stageNight; play starts at the bottom of the range.
        floorsAtStart = this.sceneMeta.GetFloorStart(stageNight);
        floorsAtEnd = this.sceneMeta.GetFloorEnd(stageNight);
        floorsPlayable = floorsAtStart;
        waveMeter.ResetBar();
        
        bool makeFrontDoor = false;
        // Assumed destroyed unless the makeFrontDoor step below builds a door and clears the flag.
        FrontDoor.destroyed = true;
        bool makeLightFlicker = false;

        if (isTutorial || skipFlow) // tutorial, TEST SKIP CRAP
        {
            makeFrontDoor = true;
            Castle.SetFloorsPlayable(floorsPlayable);
            castleTop.SetFloor(floorsPlayable - 1, true);
            LightFlicker.up = false;
            makeLightFlicker = true;

            Begin2();
        }
        else if (chapter1 || chapter4) // normal without siege
        {
            Castle.SetFloorsPlayable(floorsPlayable);
            castleTop.SetFloor(floorsPlayable - 1, true);
			Control.control.FocusImmediate(floorsPlayable + 1);
			
            LightFlicker.up = chapter4;
            makeLightFlicker = true;

            if (chapter1)
                makeFrontDoor = true;

            evilstein.Play(Evilstein.State.evilLaugh1);
            lightning.SetActive(true);

            Audio.Play(Audio.audioIns.night1Intro);
            state = State.laughStart;
        }
        else // endless or chapter 2
        {
            this.floorsAdded = 0;
            // Starts with no playable floors. The nightBegin case raises the first floor, and
            // FloorAdded raises the rest one at a time. Example: floorsPlayable 3 takes three
            // FloorAdded calls before Begin3.
            Castle.SetFloorsPlayable(0, down);

            if (!down)
            {
                castleTop.SetFloor((down ? Castle.floors - 1 : -1), true);
                Control.control.FocusImmediate((down ? Castle.floors : 1));
            }

            if (endless || chapter2)
            {
                GameObject tower = GameObject.FindGameObjectWithTag("SiegeTower");
                // The siege tower and clouds are created, and the doorway removed, only when the
                // loaded scene has no object tagged SiegeTower.
                if (!tower)
                {
                    this.siegeTower = (Instantiate(Protos.siegeTower.gameObject) as GameObject).GetComponent<SiegeTower>();

                    Instantiate(Protos.clouds);

                    GameObject doorway = GameObject.FindGameObjectWithTag("Doorway");
                    if (doorway)
                        Destroy(doorway);
                }
                this.siegeStarted = false;
                siegeTower.Initialize();
            }
            else
            {
                Control.control.Focus(Castle.floors - 2, false);
            }
            Audio.Play((chapter2 || endless) ? Audio.audioIns.night2Intro : Audio.audioIns.evilsteinDrillMultiple);
            Begin2();
        }
        if (!isTutorial)
        {
            this.nightHeader.Play("NightHeader_GameStart");
        }
        if (makeLightFlicker)
        {
            // The flicker object is created once and reused on later loads.
            if (!this.lightFlicker)
                this.lightFlicker = Instantiate(lightFlickerProto) as GameObject;
            this.lightFlicker.SetActive(true);            
        }

        if (!down) // chapter2/endless: remove blackness at bottom.  chapter1: remove darkness at bottom
            castleTop.ClearBottom();

        if (makeFrontDoor)
        {
            Transform frontDoor = Instantiate(Protos.frontDoor, Protos.frontDoor.position, Protos.frontDoor.rotation) as Transform;
            // The front door is placed at section 1, floor 0, and FrontDoor.destroyed is cleared
            // to match.
            frontDoor.GetComponent<Construct>().SetOrigin(new Coords(1, 0));
            FrontDoor.destroyed = false;
        }

        // Runs after the floors are set and the door is placed, because the navigation goals and
        // the character map are built from the castle's current tiles.
        InitializeAI();

        // RESULTS
        if (endless)
        {
            // Endless keeps one score across nights and adds this night's starting floors; other
            // modes restart the score.
            Score.ReportFloorAdd(floorsAtStart);
        }
        else
        {
            Score.Initialize();
        }
        Challenge.Initialize();

        if (isTutorial)
        {
            wipe.WipeIn();
        }
    }
	
	//call this function only on reloading in the middle of gameplay!
	private void UnloadCastle()
	{
		// Uses DestroyImmediate so the old objects are gone before the next scene's
		// FindObjectOfType calls run. Scream pickups are destroyed, while every other pickup goes
		// through Sweep instead.
		castle.Unload();

	    foreach (Construct c in (FindObjectsOfType(typeof(Construct)) as Construct[])) {
	        DestroyImmediate(c.gameObject);
	    }
	    foreach (Minion m in (FindObjectsOfType(typeof(Minion)) as Minion[])) {
	        DestroyImmediate(m.gameObject);
	    }
	    foreach (SparkMinion s in (FindObjectsOfType(typeof(SparkMinion)) as SparkMinion[])) {
	        DestroyImmediate(s.gameObject);
	    }
	    // take all pickups in the world
	    foreach (Pickup p in (FindObjectsOfType(typeof(Pickup)) as Pickup[]))
	    {
	        if (p.type == PickupType.scream)
	        {
	            DestroyImmediate(p.gameObject);
	        }
	        else
	        {
	            p.Sweep();
	        }
	    }
	    foreach (Drip d in (FindObjectsOfType(typeof(Drip)) as Drip[])) {
	        DestroyImmediate(d.gameObject);
	    }
	    foreach (Notification n in (FindObjectsOfType(typeof(Notification)) as Notification[])) {
	        DestroyImmediate(n.gameObject);
	    }
	    foreach (SiegeLadder l in (FindObjectsOfType(typeof(SiegeLadder)) as SiegeLadder[])) {
	        DestroyImmediate(l.gameObject);
	    }
	    foreach(GameObject go in GameObject.FindGameObjectsWithTag("SiegeDrill"))
	    {
	        DestroyImmediate(go);
	    }
	}

    /// <summary>
    /// Navigation goals must be added before Refresh. Chapter 4 targets every vacation ladder;
    /// other chapters target one goal, the ladder when down and the door otherwise. After CharMap
    /// is built, the vacation ladder tiles are rewritten to LadderTop.
    /// </summary>
    public static void InitializeAI()
    {
        Navigation.Initialize();
        if (game.chapter4)
        {
            for (int i = 0; i < Castle.ladderCoordsVacation.Length; i++)
            {
                Navigation.r.AddGoal(Castle.GetIndex(Castle.ladderCoordsVacation[i]));
            }
        }
        else
        {
            Navigation.r.AddGoal(Castle.GetIndex(down ? Castle.ladderCoords : Castle.doorCoords));
        }
        Navigation.r.Refresh();

        SparkMinion.GenerateConfigurationSpace();

        CharMap.Initialize();

        if (game.chapter4)
        {
            foreach (Coords coords in Castle.ladderCoordsVacation)
            {
                Castle.tiles[coords.x, coords.y] = Tile.LadderTop;
            }
        }
    }
    #endregion

    public void BeginWaveMeter()
    {
        this.waveMeter.gameObject.SetActive(true);
        this.waveMeter.animation.Play("PBar_Enable");
        Jive.PlayAnimationEnd(this.waveMeter.animation, "PBar_Enable");
        // One meter segment per floor in the range. Example: floors 3 to 6 give 6 - 3 + 1 = 4.
        this.waveMeter.BeginNight(floorsAtEnd - floorsAtStart + 1);
    }

    void Awake()
    {
        // Assigned in Awake so that other scripts' Start methods can use Game.game.
        game = this;
        paused = false;
    }

    void OnEnable()
    {
        Persistent.Load(false, 0, 0, 0, 0);
    }

    /// <summary>
    /// Resolves the night, derives the chapter flags from stage, preloads tutorial traps,
    /// instantiates the chapter's castle top and background, and then picks the opening: immediate
    /// tutorial, immediate play, story, or the shop intro.
    /// </summary>
    void Start()
	{
		this.stageStart = -1;
		
        if (nightRetry == -1)
        {
            Score.Initialize();
        }
        // Example: nightRetry 2 gives night 2 and keeps the score. nightRetry -1 gives night equal
        // to nightStart, and the score was reset above.
        night = (nightRetry != -1) ? nightRetry : nightStart;
        nightRetry = -1;
        if (stageStart == -1)
        {
            this.stageStart = stage;
        }
        else
        {
            stage = this.stageStart;
        }
        down = chapter3;
        vacation = chapter4;
        // Stage 60 is the endless stage.
        endless = (stage == 60);
        if (endless)
        {
            PlayerPrefs.SetInt("MinionHasPlayedEndless", 1);
        }

        if (vacation)
        {
            stageOcean.SetActive(true);
        }

        // Tutorial stages 2–4 preload Spikes, Crossbow and Generator. Stage 3 adds AcidDripper and
        // stage 4 adds Minion.
        if (stage == 2)
        {
            trapShelf.ToggleTrap(TrapType.Spikes);
            trapShelf.ToggleTrap(TrapType.Crossbow);
            trapShelf.ToggleTrap(TrapType.Generator);
        }
        else if (stage == 3)
        {
            trapShelf.ToggleTrap(TrapType.Spikes);
            trapShelf.ToggleTrap(TrapType.Crossbow);
            trapShelf.ToggleTrap(TrapType.Generator);
            trapShelf.ToggleTrap(TrapType.AcidDripper);
        }
        else if (stage == 4)
        {
            trapShelf.ToggleTrap(TrapType.Spikes);
            trapShelf.ToggleTrap(TrapType.Crossbow);
            trapShelf.ToggleTrap(TrapType.Generator);
            trapShelf.ToggleTrap(TrapType.Minion);
        }

        // INSTANTIATIONS
        GameObject castleTopGo = Instantiate(down ? Protos.castleBottom.gameObject :
                                             vacation ? Protos.castleTopVacation.gameObject :
                                             Protos.castleTop.gameObject
                                             ) as GameObject;
        Transform castleTop = castleTopGo.transform;
        this.castleTop = castleTop.GetComponent<CastleTop>();
        // The Evilstein path differs because the down chapter uses the castle bottom prefab, where
        // he sits on the drill rig.
        evilstein = castleTop.Find(down ? "Master/EvilsteinDrill_MASTER_jnt/Evilstein" : "Master/Evilstein").GetComponent<Evilstein>();

        background = Instantiate(down ? Protos.dungeonBackground :
                                 vacation ? Protos.vacationBackground :
                                 Protos.standardBackground
                                 ) as Transform;
        background.transform.position = down ? Protos.dungeonBackground.position :
                                        vacation ? Protos.vacationBackground.position :
                                        Protos.standardBackground.position;
        if (chapter4)
        {
            Camera.main.backgroundColor = chapter4EraseColor;
        }
        if (chapter1)
        {
            Instantiate(Protos.doorway); // Protos.doorway for chapter 2/endless is blank
        }
        if (chapter2 || endless)
        {
            Destroy(background.Find("Outside/Mailbox").gameObject);
            Destroy(background.Find("Inside").gameObject);
        }
        if (endless)
        {
            background.Find("Outside/Endless_SkyRed").gameObject.SetActive(true);
            Destroy(background.Find("Outside/Sky").gameObject);
        }


        Jive.PlayAnimationEnd(dialogue, "Dialogue_PopDown");
        trapShelf.HideInstant();

        // WIPE
        if (isTutorial)
        {
            wipe.Block();
        }
        else
        {
            wipe.WipeIn();
        }

        // FIRST TIME INITIALIZATIONS
    
        if (isTutorial && !isTutorial2) // tutorial
        {
            this.metagameCurrency.gameObject.SetActive(false);
            this.castleTop.SetFloor(2, true);
            Control.control.FocusImmediate(3);

            this.state = State.tutorial;
            StartCoroutine(Begin());
        }
        else if (this.skipFlow || night > 0) // test skip crap
        {
            DestroyImmediate(lightFlicker);

            metagameRoot.SetActive(true);
            trapShelf.ToShop();
            (FindObjectOfType(typeof(PlayButton)) as PlayButton).Click();
        }
        else if (night == 0)
        {
            if (down)
            {
                this.castleTop.SetFloor(Castle.floors, true);
                Control.control.FocusImmediate(Castle.floors - 1);
                Control.control.Focus(Castle.floors, true);
            }
            else
            {
                this.castleTop.SetFloor(2, true);
                Control.control.FocusImmediate(3);
                Control.control.Focus(4, true);
            }

            // Stages 15, 30 and 45 play a story tutorial first; ReportStoryDone later moves to
            // toShop.
            if (stage == 15 || stage == 30 || stage == 45) // jump off point tutorial pre-night
            {
                if (stage == 15)
                    tutorial.SetPart(Tutorial.Part.p16obegin);
                if (stage == 30)
                    tutorial.SetPart(Tutorial.Part.p31obegin);
                if (stage == 45)
                    tutorial.SetPart(Tutorial.Part.p41obegin);
                state = State.story;
            }
            else
            {
                // state keeps its initial toShop value, so FixedUpdate opens the shop once
                // Evilstein's timer passes.
                evilstein.Play(Evilstein.State.trapShelfButtonPush);
                if (isShopTutorial)
                    Audio.PlayDelayed(Audio.audioIns.shopIntro, 1.4f);
                else
                    Audio.Play(Audio.audioIns.shopIntro);
            }
        }

        Parallax.Reset();
        if (chapter1)
        {
            Instantiate(Protos.ground, Vector3.zero, Quaternion.identity); // Protos.ground for chapter 2/endless is blank
        }
        if (chapter2 || endless)
        {
            Parallax.Shift(chap2ParaShift);
        }
        if (chapter3 || chapter1)// just normal stuff
        {
            Destroy(this.bottomBlocker);
        }

        Spreader.Initialize();
    }

    private void KontagentStartGame()
    {
        // This used to call Kontagent, which has been deleted
    }

    /// <summary>
    /// Switches the UI from shop to game, resolves the night and waits for LoadCastle to finish.
    /// </summary>
    public IEnumerator Begin()
    {
        if (!isTutorial) // Tutorial 0 has no scream pool, evilness pool, or powerups
        {
            metagameCurrency.Play("TopRightScreamShekellGroup_Shop_Disable");
            
            if (isTutorial2)
                trapShelf.ToTutorial2();
            else
                trapShelf.ToGame();
        }

        // Both -1 and 0 map to nightStart, so a later night set by a retry or by ToShop is kept.
        if (night == -1 || night == 0)
            night = nightStart;
        randomizeShelfButton.SetActive(false);
        print("GAME BEGIN @IGHIE GUIEHG ");
        KontagentStartGame();
        yield return StartCoroutine(LoadCastle());
    }

    /// <summary>
    /// Second phase, called by LoadCastle or FlickerDone. It enables the princesses and loads the
    /// night's scream pool. For non-tutorial stages it shows the in-game UI and either goes
    /// straight to Begin3 when skipFlow is set or, outside chapters 1 and 4, starts the lever
    /// animation that the nightBegin case waits on.
    /// </summary>
    public void Begin2()
    {
        princess.enabled = true;
        if (chapter4) princess2.enabled = true;
        if (chapter2 || chapter3 || endless) // "You're trapped princess" idle in machine
        {
            princess.Show(false);
        }

        // initialize these late to timeshard over reloading bug: scene reloads won't increase these counts
        screams = this.sceneMeta.GetScreams(stageNight);

        if (isTutorial || isTutorial2)
        {
            if (isTutorial2)
            {
                state = State.tutorial;
            }
        }
        else
        {
            state = this.skipFlow ? State.playing : State.nightBegin;
            ingameEnabler.Enable(true);
            BeginWaveMeter();
            this.ingameCurrency.Play("TopRightScreamShekellGroup_Shop_Enable");
            this.powerupTray.gameObject.SetActive(true);
            PowerupButton.activeGroup = false;
            this.powerupTray.Play("PowerUpShelf_Enable");

            if (this.skipFlow)
            {
                Begin3();
            }
            else if (!(chapter1 || chapter4))
            {
                evilstein.Play(Evilstein.State.lever);
            }
        }
    }

    /// <summary>
    /// Final phase before play: it starts spawning, unlocks scream accrual, powerups, the camera
    /// and picking, and sets playing.
    /// </summary>
    public void Begin3()
    {
        if (endless)
        {
            // stageNight 68 and 69 select backup entries 0 and 1.
            if (stageNight == 68 || stageNight == 69) // special endless scene rewrites
                sceneMeta.SetToBackup(stageNight - 68);
        }
        sceneMeta.BeginSpawning(stageNight); // enable generic crap (secondary spawning, etc)
        lockScreamAccrual = false;
        PowerupButton.activeGroup = true;
        PowerupButton.usedThisNight = false;
        Control.control.cameraAndPickingEnabled = true;
        Control.ClearLock();
        if (!down && !chapter4)
        {
            Control.control.Focus(1, false);
        }
        this.state = State.playing;
    }
	

    private void Update()
    {
    }

    private void FixedUpdate()
    {
        switch (this.state)
        {
            case State.toShop:
                // Example: a shop tutorial waits 2.7 seconds of Evilstein time before the shop
                // opens; other stages wait 1.3.
                float timeInterval = isShopTutorial ? 2.7f : 1.3f;
                if (night == 0 && evilstein.TimePassed(timeInterval))
                {
                    // Shows the shop tutorial on stages 2–4, on stage 5 after a tutorial, and on
                    // the trap-shelf-add stage while the shelf still has four spaces.
                    if (stage == 2 || stage == 3 || stage == 4 || (stage == 5 && comingFromTutorial) || (stage == Game.trapShelfAddStage && TrapShelf.spaces == 4))
                        tutorialShop.gameObject.SetActive(true);

                    Audio.PlayMusic(shopMusic);
                    metagameRoot.SetActive(true);
                    trapShelf.ToShop();
                    state = State.shop;
                }
                break;
            case State.shop:

                break;
            case State.laughStart:
                // Once the first laugh ends, the second laugh loops and the lights flicker. The
                // state then stays laughing until something else moves it on, since that case does
                // nothing.
                if (evilstein.finished)
                {
                    evilstein.PlayContinuous(Evilstein.State.evilLaugh2);
                    LightFlicker.Flicker();
                    this.state = State.laughing;

                    if (chapter4)
                        Control.control.Focus(0, false);
                    else
                        Control.control.Focus(1, false);
                }
                break;
            case State.laughing:

                break;
            case State.nightBegin:
                if (evilstein.finished)
                {
                    if (chapter1 || chapter4)
                    {
                        if (isTutorial2)
                        {
                            state = State.tutorial;
                        }
                        else
                        {
                            Begin3();
                        }
                    }
                    else
                    {
                        // Other chapters raise the first floor with nightBegin set, so it is not
                        // scored again.
                        evilstein.Play(Evilstein.State.idleLaugh);
                        // Begin3() is handled in FloorAdded
                        AddPlayableFloor2(0, true, true);
                        state = State.addingFloors;
                    }

                    if (ResolutionAdjust.GetScale() == 1)
                    {
                        Resources.UnloadUnusedAssets();
                    }
                }
                break;
            case State.addingFloors:
                evilstein.PlayContinuous(Evilstein.State.evilLaugh2);
                break;
            case State.playing:
                if (endless || chapter2)
                {
                    // Sends the tower once the active controller reports less than
                    // SiegeTower.hitDelay left before spawning.
                    if (!this.siegeStarted && this.sceneMeta.GetActiveController(stageNight).TimeToSpawningLessThan(SiegeTower.hitDelay))
                    {
                        this.siegeTower.Go();
                        this.siegeStarted = true;
                    }
                }
                Challenge.ReportFixedUpdate();
                break;
            case State.results:
                break;
        }

        // FloorAdded defers the next floor through this flag. It is applied only when castleTop
        // reports ready, so at most one floor is raised per FixedUpdate.
        if (addFloorWhenReady && castleTop.ready)
        {
            AddPlayableFloor2(floorsAdded, true);
            addFloorWhenReady = false;
        }
    }

    bool addFloorWhenReady = false;



    /// <summary>
    /// Example: chapter index 1 and stage-in-chapter index 4 give "2_5"; endless gives a fixed
    /// string.
    /// </summary>
    public static string ChapterLevelString()
    {
        if (endless)
        {
            return "endless_mode";
        }
        else
        {
            int chapState = SceneMeta.GetChapter(stage) + 1;
            int levState = SceneMeta.StageInChapter(stage, chapState - 1) + 1;
            return (chapState + "_" + levState).ToString();
        }
    }

	
    public void FlickerDone()
    {
        Begin2();
    }

    /// <summary>
    /// Ignored outside addingFloors. Example with floorsPlayable 3: calls one and two each queue
    /// the next floor through addFloorWhenReady, and call three shows the princess and runs Begin3.
    /// </summary>
    public void FloorAdded()
    {
        if (this.state == State.addingFloors)
        {
            ++this.floorsAdded;
            Castle.SetFloorsPlayable(this.floorsAdded, down);
            if (this.floorsAdded == floorsPlayable)
            {
                princess.Show(true);
                Begin3();
            }
            else
            {
                this.addFloorWhenReady = true;
            }
        }
    }

    /// <summary>
    /// Raises floor floorsPlayable - 1, which is the newest floor because AddPlayableFloor has
    /// already incremented the count. Only acts while playing or in a tutorial.
    /// </summary>
    public void LeverPulled()
    {
        if (this.state == State.playing || this.state == State.tutorial)
        {
            AddPlayableFloor2(floorsPlayable - 1);
        }
    }

    public static void Explosion(Vector3 position)
    {
        // Shifted 3 units along negative z relative to the given position.
        Instantiate(game.explosionProto, position + new Vector3(0, 0, -3), Quaternion.identity);
    }

    public static void ExplosionBombMinion(Vector3 position)
    {
        Instantiate(game.explosionBombMinionProto, position, Quaternion.identity);
    }

    /// <summary>
    /// Scans every section on the origin's floor and hits each character within range horizontally;
    /// vertical distance is not checked, and characters in doorDelay are skipped. Example: with
    /// range 2 and origin x at 5, a character at 6.5 is hit and one at 7 is not. With fire set,
    /// each hit character also gets the Fire influence.
    /// </summary>
    public static void ExplosionDamage(Vector3 origin, float range, float damage, GameObject exploder, bool fire = false)
    {
        Coords coords = Castle.GetCoords(origin);
        for (int x = Castle.GetFloorStart(coords.y); x <= Castle.GetFloorEnd(coords.y); x++)
        {
            foreach (Character character in CharMap.GetCharacters(new Coords(x, coords.y)))
            {
                if (character && character.state != Character.State.doorDelay && Mathf.Abs(character.transform.position.x - origin.x) < range)
                {
                    character.GetComponent<Attackable>().Hit(damage, exploder, 0, true);
                    if (fire)
                        character.GetComponent<Character>().Influence(Character.Inf.Fire, -1);
                }
            }
        }
    }

    /// <summary>
    /// Example: a beach princess in her machine adds 30 by default; out of her machine she adds
    /// screamCountPerScreamOut.
    /// </summary>
    public static void Scream(bool inMachine, bool beachPrincess)
    {
        int initialCount = beachPrincess ? game.screamCountPerScreamBeach : game.screamCountPerScream;
        int count = inMachine ? initialCount : game.screamCountPerScreamOut;

        screams += count;

        Challenge.ReportScreams(screams);
    }

    // used to specify what the pickup should accrue
    public static void ScreamPickedUp()
    {
        screams += game.screamCountPerPickup;

        Challenge.ReportScreams(screams);
    }

    public static void ShekelPickedUp()
    {
        // Decodes, adds, and re-encodes. With the doubler on, the default of 1 per pickup becomes
        // 2.
        shekels = globalData.Encryptnum(globalData.Decryptionnum(shekels) + game.shekelCountPerPickup * (shekelPickupDoubler ? 2 : 1));
    }

    public static void PlayChapterMusic()
    {
        // Indexed by chapter, so music needs one clip per chapter.
        Audio.PlayMusic(game.music[SceneMeta.GetChapter(stage)]);
    }

    public static void Win()
    {
        game.win = true;
        Audio.Play(Audio.audioIns.win);
        game.EndNight();
    }

    public static void Lose()
    {
        game.win = false;
        Audio.Play(Audio.audioIns.lose);
        game.EndNight();
    }

    public void EndNight()
    {
        // True when Princess.grabbedThisNight is false. A won non-endless stage then earns its
        // crown, and crownAdded is true only the first time.
        bool princessGrabbed = !Princess.grabbedThisNight;
        bool crownAdded = false;
        if (this.win)
        {
            if (!endless)
            {
                SceneMeta.completed[stage] = true;
                if (princessGrabbed)
                {
                    crownAdded = !SceneMeta.crowned[stage];
                    SceneMeta.crowned[stage] = true;
                }
            }
            evilstein.Play(Evilstein.State.happyWin1);
        }
        Persistent.Save();
        // Accrual stays locked until Begin3 unlocks it for the next night.
        screams = 0;
        this.lockScreamAccrual = true;
        princess.enabled = false;
        if (chapter4) princess2.enabled = false;
        sceneMeta.FinishSpawning(stageNight);
        ingameEnabler.Enable(false);
        this.stageEndTint.SetActive(true);
        
        (FindObjectOfType(typeof(RecaptureButton)) as RecaptureButton).usedThisNight = false;
        PowerupButton.activeGroup = false;
        this.powerupTray.Play("PowerUpShelf_Disable");
        this.waveMeter.animation.Play("PBar_Outro");
        this.metagameCurrency.Play("TopRightScreamShekellGroup_Shop_Enable");
        this.ingameCurrency.Play("TopRightScreamShekellGroup_Shop_Disable");
        (FindObjectOfType(typeof(RecaptureButton)) as RecaptureButton).Enable(false);
        garbageCan.Close();
        Jive.PlayAnimationEnd(garbageCan.animation, "close");
        trapShelf.ToResults();
        Control.control.cameraAndPickingEnabled = false;
        // Down castles count floors from the top, so the focus target is mirrored.
        Control.control.Focus(down ? Castle.floors - floorsPlayable : floorsPlayable + 1, true);
        if (win)
        {
            Challenge.ReportNightEnd();
        }
        if (endless)
        {
            // Endless reports nights reached: night + 1, plus one more on a win. Example: winning
            // night 4 reports 6.
            Score.ReportNightEnd(night + 1 + (win ? 1 : 0));
        }
        results.Enable(this.win, princessGrabbed, crownAdded, endless);

        // Tutorials step past two results pages automatically.
        if (isTutorial)
        {
            results.Next();
            results.Next();
        }

        CleanUp();
        state = State.results;
    }
	
	/// <summary>
	/// Saves, advances the night in endless or the stage otherwise, and then takes one of three
	/// paths. Tutorial shops restart the scene. Crossing into or out of expert stages returns to
	/// the title screen. Otherwise it stays in the scene and opens the shop, or in endless goes
	/// straight into the next night.
	/// </summary>
	public void ToShop()
	{
        Persistent.Save();

        // Evaluated before stage is incremented. The stage + 1 test looks ahead to the next stage.
        // Example: finishing stage 6 with four shelf spaces makes the stage 7 shop a tutorial.
        bool isTutorialShop = isTutorial || isTutorial2 || (stage + 1 == trapShelfAddStage && TrapShelf.spaces == 4);

		if (endless) 
		{
			night++;
		}
		else
		{
            stage++;
		}

        this.onInitialStage = false;

        if (isTutorialShop)
        {
            // wipe into first level
            comingFromTutorial = true;
            this.wipe.RestartGameScene(false);
            return;
        }
        else
        {
            comingFromTutorial = false;
            // stop for backup chapter advancement
            // same level, regular level, different "levelhood" (REGULAR ONLY)
            // if passed, starts wipe.
            if (SceneMeta.IsExpert(stage-1) ||
                SceneMeta.IsExpert(stage-1) != SceneMeta.IsExpert(stage))
            {
                if (!endless)
                {
                    if (SceneMeta.IsExpert(stage - 1))
                    {
                        TitleScreen.toStageSelectImmediate = true;
                    }
                    TitleScreen.toChapterSelectImmediate = (stage-1);
                    
                    wipe.WipeTo("Titlescreen");
                    return;
                }
            }
        }
		// same level, not advancing levelhood, night 1
        if (down)
        {
            castleTop.SetFloor(Castle.floors, true);
            Control.control.FocusImmediate(Castle.floors);
        }
        this.princess.Show(false); // updated new chapter2 princess
        if (chapter4) this.princess2.Show(false);
        this.nightHeader.Play("NightHeaderGroup_Shop_Enable");
        this.stageEndTint.SetActive(false);
        if (endless)
        {
            trapShelf.ToGame();
            StartCoroutine(game.Begin());
            state = State.toShop;
        }
        else
        {
    		trapShelf.ToShop();
            Audio.PlayMusic(shopMusic);
            evilstein.Play(Evilstein.State.idle); // looking off screen at shop
			state = State.shop;
			
            // A fresh shop screen is parented under uiRoot and becomes metagameRoot.
            Transform shopScreen = Instantiate(shopProto, Vector3.zero, Quaternion.identity) as Transform;
            shopScreen.parent = this.uiRoot;
            shopScreen.localScale = Vector3.one;
            this.metagameRoot = shopScreen.gameObject;
            shopScreen.gameObject.SetActive(true);
		}
        this.trapShelf.random = false;
        // In endless the randomize button is offered only before the first night.
        if (endless)
        {
            if (night == 0)
            {
                this.randomizeShelfButton.SetActive(true);
            }
        }
        else
        {
            this.randomizeShelfButton.SetActive(true);
        }  
    }

    /// <summary>
    /// The flag is true when the last floor has just been reached on a night whose range actually
    /// adds floors.
    /// </summary>
    public static void ReportWaveStarted()
    {
        // conditions: just added floor, not tutorial
        game.waveMeter.BeginWave(
            floorsPlayable == game.floorsAtEnd && !(game.floorsAtStart == game.floorsAtEnd)
        );
    }

    /// <summary>
    /// Clears per-wave powerup use. It returns whether a new floor was added: false in the first
    /// tutorials, and false when Win was called instead.
    /// </summary>
    public static bool ReportWaveComplete()
    {
        foreach (PowerupButton button in FindObjectsOfType(typeof(PowerupButton)) as PowerupButton[])
        {
            button.usedThisWave = false;
        }
        game.waveMeter.End();

        if (game.isTutorial || game.isTutorial2)
        {
            game.tutorial.WaveComplete();
        }

        PlayChapterMusic();

        if (game.isTutorial)
            return false;

        return AddPlayableFloor();
    }

    public static void ReportStoryDone()
    {
        game.state = State.toShop;
        game.evilstein.Play(Evilstein.State.trapShelfButtonPush);
        Audio.Play(Audio.audioIns.shopIntro);
    }

    /// <summary>
    /// Example: with floorsAtEnd 6, floorsPlayable 6 calls Win and returns false, while
    /// floorsPlayable 5 becomes 6, the camera focuses there, and Evilstein pulls the lever.
    /// </summary>
    public static bool AddPlayableFloor()
    {
        if (floorsPlayable+1 > game.floorsAtEnd)
        {
            Game.Win();
            return false;
        }
        else
        {
            floorsPlayable++;
            Control control = GameObject.Find("Control").GetComponent<Control>();

            control.Focus(Castle.DownAdjust(down, floorsPlayable), false);

            GameObject.FindGameObjectWithTag("Evilstein").GetComponent<Evilstein>().PullLever();            
        }
        return true;
    }

    /// <summary>
    /// floor is counted from the bottom; Castle.DownAdjust converts it for down castles. nightBegin
    /// skips scoring because Score.Initialize already counted the first floor.
    /// </summary>
    public static void AddPlayableFloor2(int floor, bool nightBegin = false, bool firstRun = false)
    {
        game.castleTop.SetFloor(Castle.DownAdjust(down, floor), false, firstRun);

        // Chapter 3 updates the playable floors here; the nightBegin path leaves that to
        // FloorAdded.
        if (game.chapter3 && !nightBegin)
            Castle.SetFloorsPlayable(floorsPlayable, down);

        if (!down) // floor add floats to normal castle or endless
        {
            FloorAdd floorAdd = GameObject.FindGameObjectWithTag("FloorAdd").GetComponent<FloorAdd>();
            floorAdd.SetFloor(floor);
        }

        if (nightBegin) // already counted first floor at Score.Initialize()
            return;

        if (endless) // first two floors are added to minion at night's start, calling Initialize
        {
            Score.ReportFloorAdd(1);
        }

        Challenge.ReportFloorAdd();
        FlyingMonkey.Go(false);
    }

    /// <summary>
    /// Moves the scream machine to the next floor, up or down, onto a random door or ladder slot.
    /// If none is free, it picks the section farthest from the existing doors and ladders.
    /// </summary>
    public void AddPlayableFloor3()
    {
        candidates.Clear();

        // queue candidates
        Construct screamMachine = game.screamMachine;
        Coords origin = screamMachine.GetOrigin();
        int floor = origin.y + (Game.down ? -1 : 1);
        for (int section = Castle.GetFloorStart(floor); section <= Castle.GetFloorEnd(floor); ++section)
        {
            Coords coords = new Coords(section, floor);
            Tile tile = Castle.GetTile(coords);
            // A door qualifies unless the machine currently stands on a door whose neighbor is
            // this slot.
            bool doorSlot = tile == Tile.Door && (Castle.GetTile(origin) != Tile.Door ||  
                            !(Castle.GetConstruct(origin).GetComponent<Door>().neighbor.GetOrigin() == coords)
                            );
            bool ladderSlot = ((down && tile == Tile.LadderTop) ||
                               (!down && tile == Tile.Ladder));
            if (doorSlot || ladderSlot)
            {
                candidates.Add(coords);
            }
        }

        // in the exceptional case that no spaces are free, load the furthest space possible from any existing door.
        Coords pos;
        if (candidates.Count > 0)
        {
            pos = candidates[Random.Range(0, candidates.Count)];
        }
        else
        {
            // Each existing door or ladder adds the square root of its distance to every other
            // in-castle section, and the highest total wins; ties keep the lowest index because
            // the comparison is strict. Example: a single door at 2 on sections 0–4 gives both 0
            // and 4 about 1.41, so 0 is chosen. If every total is 0, section 0 is used.
            for (int i = 0; i < dists.Length; i++)
            {
                dists[i] = 0;
            }

            for (int potentialDoor = 0; potentialDoor < dists.Length; potentialDoor++)
            {
                Tile candidate = Castle.GetTile(new Coords(potentialDoor, floor));
                if (candidate == Tile.Door || (down && candidate == Tile.Ladder) || (!down && candidate == Tile.LadderTop))
                {
                    int left = potentialDoor;
                    int right = potentialDoor;

                    while (true)
                    {
                        left -= 1;
                        right += 1;
                        bool leftDone = !Castle.IsInCastle(new Coords(left, floor));
                        bool rightDone = !Castle.IsInCastle(new Coords(right, floor));

                        if (!leftDone)
                        {
                            dists[left] += Mathf.Sqrt(potentialDoor - left);
                        }
                        if (!rightDone)
                        {
                            dists[right] += Mathf.Sqrt(right - potentialDoor);
                        }
                        if (leftDone && rightDone)
                        {
                            break;
                        }
                    }
                }
            }

            float maxdist = 0.0f;
            int best = 0;

            for (int i = 0; i < dists.Length; i++)
            {
                if (dists[i] > maxdist)
                {
                    maxdist = dists[i];
                    best = i;
                }
            }

            pos = new Coords(best, floor);
        }
        screamMachine.SetOrigin(pos);

        // Re-applies the playable floor count so the castle reflects the moved machine.
        Castle.SetFloorsPlayable(floorsPlayable, Game.down, chapter3);
    }

    /// <summary>
    /// Runs at the end of every night. Currency, evilness and powerup pickups are collected by a
    /// silent simulated tap, and all other pickups are destroyed. Generator components, not their
    /// objects, are removed, and each pickable's tap-release handler is restored to its default.
    /// </summary>
    private void CleanUp()
    {
        // take all pickups
        foreach (Pickup p in (FindObjectsOfType(typeof(Pickup)) as Pickup[]))
        {
            if (p.type == PickupType.doomShekel || p.type == PickupType.evilness || p.type == PickupType.powerup) // non screams act like buttons in jscript
            {
                p.audio = false;
                p.OnTap();
            }
            else // screams added via scream machine are degen'd
            {
                // KILL OTHER PICKUPS (DO NOT STRIP)
                DestroyImmediate(p.gameObject);
            }
        }

        // kill generators
        foreach (Generator g in (FindObjectsOfType(typeof(Generator)) as Generator[]))
        {
            Destroy(g);
        }

        // reset holdables to normal state
        foreach (Pickable p in (FindObjectsOfType(typeof(Pickable)) as Pickable[]))
        {
            p.onTapReleaseDelegate = p.OnTapReleaseDefault;
        }
    }

    #region Persistent
    /// <summary>
    /// Fields must be read in the same order Write uses: night, doubler, shekels, evilness. shekels
    /// and evilness stay in their encoded form.
    /// </summary>
    public static void Read(BinaryReader r)
    {
        night = r.ReadInt32();
        shekelPickupDoubler = r.ReadBoolean();
        shekels = r.ReadInt32();
        evilness = r.ReadInt32();
    }

    public static void Write(BinaryWriter w)
    {
        w.Write(night);
        w.Write(shekelPickupDoubler);
        w.Write(shekels);
        w.Write(evilness);
    }

    public static void ResetData()
    {
        // Restores the defaults; the currencies are re-encoded from their initial constants.
        night = 0;
        shekelPickupDoubler = true;
        shekels = globalData.Encryptnum(shekelsInitial);
        evilness = globalData.Encryptnum(evilnessInitial);

    }
    #endregion
}
