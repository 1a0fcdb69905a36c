using System;
using System.IO;
using UnityEngine;

// A small castle as the Game scene and a castle level would hold it (the host's part): 9 floors,
// floors 0-2 narrow (x 2..7) and 3-8 full width, a gap at (5,1), a ladder at (3,0) (ladder top
// at (3,1)), a wall at (7,0) with a door on each side of it, the scream machine at (4,2), a window outside floor 1 at (8,1);
// plus the objects the night's code finds around it: Game (its Start does not run: the scene
// flow is not part of these jobs), camera, Touches, Control, Audio, Protos, the trap shelf with
// one DragIcon per trap type, the selected-icon marker, placement overlay, garbage can, Tutorial
// with its villain, TrapMeta with a prefab per trap in `traps`, and MegaScream.
public class CastleFixture
{
    public Castle castle;
    public Game game;
    public Construct screamMachine;
    public TrapShelf trapShelf;
    public TrapMeta trapMeta;
    public Tutorial tutorial;
    public GarbageCan garbageCan;
    public PlacementOverlay overlay;
    public Camera camera;
    public Transform ingame;
    public Protos protos;
    public readonly GameObject[] traps = new GameObject[TrapMeta.countTraps];
    public readonly GameObject[] projectiles = new GameObject[5];   // by TrapMeta.ProjType

    public static GameObject New(string name, Transform parent = null, string tag = null)
    {
        GameObject go = new GameObject(name);
        if (parent) go.transform.parent = parent;
        if (tag != null) go.tag = tag;
        return go;
    }

    public static T Add<T>(string name, Transform parent = null, string tag = null) where T : Component
    {
        return New(name, parent, tag).AddComponent<T>();
    }

    // A construct of the level, at a tile (Castle.Refresh reads its origin from its position).
    public static Construct Piece(string name, Coords at, string tag = null, VerticalPlacement vp = VerticalPlacement.floor)
    {
        Construct c = Add<Construct>(name, null, tag);
        c.verticalPlacement = vp;
        c.transform.position = Castle.GetFloorCenter(at);
        return c;
    }

    // A trap prefab as TrapMeta's inspector holds it: a Construct with a tap handle, on layer 13.
    public GameObject TrapPrefab(TrapType type, VerticalPlacement vp, Action<GameObject> more = null)
    {
        GameObject go = New(type.ToString());
        go.layer = 13;
        go.AddComponent<Construct>().verticalPlacement = vp;
        go.AddComponent<Pickable>();
        if (more != null) more(go);
        go.SetActive(false); // TrapMeta.Instantiate activates its clones
        traps[(int)type] = go;
        return Host.MakePrefab(go);
    }

    // A projectile prefab as TrapMeta's inspector holds it (set it in Build's prefabs callback).
    public GameObject ProjectilePrefab(TrapMeta.ProjType type, Action<GameObject> more)
    {
        GameObject go = New(type.ToString());
        go.AddComponent<Rigidbody>().useGravity = false;
        go.AddComponent<BoxCollider>().isTrigger = true;
        go.AddComponent<Animation>();
        more(go);
        go.SetActive(false);
        projectiles[(int)type] = go;
        return Host.MakePrefab(go);
    }

    static Door DoorPiece(Coords at, Door.Side side)
    {
        Construct c = Piece("Door", at, "Door");
        Door door = c.gameObject.AddComponent<Door>();
        door.enterFromSide = side;
        door.fadeL = New("FadeL", c.transform);
        door.fadeR = New("FadeR", c.transform);
        door.torchL = New("TorchL", c.transform).transform;
        door.torchR = New("TorchR", c.transform).transform;
        door.betweenTrans = New("Between", c.transform).transform;
        return door;
    }

    public static CastleFixture Build(int stage = 8, Action<CastleFixture> prefabs = null)
    {
        Host.Reset();
        string dir = Path.Combine(Path.GetTempPath(), "castle-fixture-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
        Persistent.Load(false, 0, 0, 0, 0); // what Game.OnEnable does on scene start
        Challenge.Initialize();             // the night's own challenge state, as Game.LoadCastle starts it
        Game.stage = stage;
        Game.floorsPlayable = 3;
        Game.down = false;
        Game.vacation = false;
        TrapShelf.spaces = TrapShelf.spacesInitial;
        TrapShelf.Clear();
        CastleFixture f = new CastleFixture();
        Host.BuildScene(() => f.BuildScene(prefabs));
        Host.Step();
        return f;
    }

    void BuildScene(Action<CastleFixture> prefabs)
    {
        Add<Touches>("Touches");
        camera = Add<Camera>("Main Camera", null, "MainCamera");
        camera.orthographicSize = 26;
        camera.transform.position = new Vector3(0, -16, -50);
        Add<Control>("Control");
        Add<CharMap>("CharMap");   // clears the tile maps each physics step

        AudioSource source = Add<AudioSource>("Audio");
        Add<AudioSource>("MusicSource", source.transform);
        Audio audio = source.gameObject.AddComponent<Audio>();
        audio.trollHits = new AudioClip[1];
        audio.minionAttacks = new AudioClip[1];

        ingame = New("Ingame", null, "Ingame").transform;
        New("BLAnchor", ingame, "BLAnchor").transform.localPosition = new Vector3(-480, -320, 0);
        New("BRAnchor", ingame, "BRAnchor").transform.localPosition = new Vector3(480, -320, 0);
        New("TLAnchor", ingame, "TLAnchor").transform.localPosition = new Vector3(-480, 320, 0);
        protos = Add<Protos>("Protos");
        protos.notificationV = Host.MakePrefab(Add<Notification>("Notification").gameObject).transform;
        protos.notificationV.gameObject.AddComponent<Animation>();
        protos.tapMeV = Host.MakePrefab(Add<TapMe>("TapMe").gameObject).transform;
        protos.tapMeV.GetComponent<TapMe>().sprite = New("Sprite", protos.tapMeV).transform;
        protos.screamV = Host.MakePrefab(Add<Pickup>("ScreamPickup", null, "ScreamPickup").gameObject).transform;
        protos.screamV.gameObject.AddComponent<Rigidbody>();   // thrown by generators

        // Game's Awake sets Game.game; its Start (the stage flow) is left out.
        game = Add<Game>("Game");
        game.enabled = false;
        game.explosionProto = Host.MakePrefab(New("Explosion")).transform;
        game.explosionBombMinionProto = Host.MakePrefab(New("ExplosionBombMinion")).transform;

        // The level: castle and its baked constructs.
        Atlases atlases = Add<Atlases>("Atlases");
        atlases.atlasesByRes = new Atlas[3];
        for (int i = 0; i < 3; i++)
        {
            atlases.atlasesByRes[i] = Add<Atlas>("Atlas" + i, atlases.transform);
            atlases.atlasesByRes[i].textureNames = new string[0];
        }
        castle = Add<Castle>("Castle");
        castle.gameObject.AddComponent<MeshFilter>();
        castle.gameObject.AddComponent<MeshCollider>();
        castle.floorsProp = 9;
        castle.tilesp = new int[Castle.spaces * 9];
        for (int y = 0; y < 9; y++)
            for (int x = 0; x < Castle.spaces; x++)
                castle.tilesp[y * Castle.spaces + x] = (int)(y >= 3 || (x >= 2 && x <= 7) ? Tile.Basic : Tile.Empty);
        castle.tilesp[1 * Castle.spaces + 5] = (int)Tile.Gap;
        castle.colors = new Colors[9];
        castle.floorDecals = new Transform[9];
        for (int y = 0; y < 9; y++)
            castle.floorDecals[y] = New("Decal" + y).transform;
        MeshFilter floorProto = Add<MeshFilter>("Floor");
        floorProto.gameObject.AddComponent<MeshRenderer>();
        castle.floorProto = Host.MakePrefab(floorProto.gameObject).GetComponent<MeshFilter>();
        castle.atlasesProto = Host.MakePrefab(New("AtlasesPreload"));
        Piece("Ladder", new Coords(3, 0), "Ladder");
        // A door pair through the wall at (7,0): (6,0) on its left, (7,0) on its right.
        Construct wall = Piece("Wall", new Coords(7, 0), "Wall", VerticalPlacement.wall);
        castle.walls = new[] { wall };
        Door left = DoorPiece(new Coords(6, 0), Door.Side.left);
        Door right = DoorPiece(new Coords(7, 0), Door.Side.right);
        left.neighbor = right.GetComponent<Construct>();
        right.neighbor = left.GetComponent<Construct>();
        Piece("Window", new Coords(8, 1));
        screamMachine = Piece("ScreamMachine", new Coords(4, 2), "ScreamMachine");

        game.castle = castle;
        game.screamMachine = screamMachine;

        Add<SelectedTrapIcon>("SelectedTrapIcon").gameObject.AddComponent<UISprite>();
        overlay = Add<PlacementOverlay>("PlacementOverlay");
        overlay.gameObject.AddComponent<MeshRenderer>();

        garbageCan = Add<GarbageCan>("GarbageCan");
        garbageCan.gameObject.AddComponent<Animation>();
        Add<UISprite>("SpriteDummy", garbageCan.transform);
        game.garbageCan = garbageCan;

        trapShelf = BuildShelf();
        game.trapShelf = trapShelf;

        Add<MegaScream>("MegaScream");

        trapMeta = Add<TrapMeta>("TrapMeta");
        // Influence tuning by Character.Inf (chill: share of speed kept; fire, poison, shock: damage
        // per second), tint colours, and the effects a burning or shocked hero wears.
        trapMeta.coefs = new float[] { 0.5f, 5, 5, 0, 0, 0, 0 };
        trapMeta.colors = new Color[7];
        trapMeta.fireParticleSystemProto = Host.MakePrefab(New("FireParticleSystem")).transform;
        protos.shockV = Host.MakePrefab(New("Shock")).transform;
        protos.shockMinionV = Host.MakePrefab(New("ShockMinion")).transform;
        if (prefabs != null) prefabs(this);
        trapMeta.traps = traps;
        trapMeta.projectiles = projectiles;
        game.trapMeta = trapMeta;

        tutorial = BuildTutorial();
        game.tutorial = tutorial;
    }

    TrapShelf BuildShelf()
    {
        TrapShelf shelf = Add<TrapShelf>("TrapShelf", null, "TrapShelf");
        // Its clips hold their last pose (TrapShelf.Update disables a finished one itself).
        shelf.gameObject.AddComponent<Animation>().wrapMode = WrapMode.ClampForever;
        Transform t = shelf.transform;
        shelf.lPart = Add<UISprite>("lPart", t).transform;
        shelf.rPart = Add<UISprite>("rPart", t).transform;
        shelf.tiles = new Transform[4];
        for (int i = 0; i < 4; i++) shelf.tiles[i] = Add<UISprite>("tile" + i, t).transform;
        shelf.addSpaceButton = New("AddSpace", t).transform;
        shelf.lIconPlace = New("lIconPlace", t).transform;
        shelf.rIconPlace = New("rIconPlace", t).transform;
        shelf.lIconPlace.position = new Vector3(-10, -32, 0);
        shelf.rIconPlace.position = new Vector3(-6, -32, 0);
        shelf.bottomLeftAnchor = New("BottomLeft").transform;
        Add<UISprite>("shelfLeft", t);
        Add<UISprite>("shelfRight", t);
        shelf.garbageCan = garbageCan.gameObject;
        shelf.garbageCanPlace = New("GarbageCanPlace", t).transform;
        shelf.pauseButton = New("PauseButton");
        shelf.trapsAll = new DragIcon[TrapMeta.countTraps];
        for (int i = 0; i < TrapMeta.countTraps; i++)
        {
            // root / slot / holder (the icon's sprite and the DragIcon) : parent.parent.parent is moved
            Transform root = New("Icon" + (TrapType)i, t).transform;
            Transform slot = New("Slot", root).transform;
            Transform holder = New("Holder", slot).transform;
            Add<UISprite>("Sprite", holder);
            DragIcon icon = Add<DragIcon>("DragIcon", holder);
            icon.type = (TrapType)i;
            icon.gameObject.AddComponent<Animation>();
            icon.gameObject.AddComponent<BoxCollider>();
            icon.icon = holder.Find("Sprite").GetComponent<UISprite>();
            icon.randomIcon = Add<UISprite>("Random", holder);
            icon.cost = Add<UILabel>("Cost", holder);
            shelf.trapsAll[i] = icon;
        }
        return shelf;
    }

    Tutorial BuildTutorial()
    {
        game.evilstein = Villain(null, "Evilstein", 1f);

        Tutorial tut = Add<Tutorial>("Tutorial");
        tut.game = game;
        tut.trapShelf = trapShelf;
        tut.garbageCan = garbageCan;
        tut.diaGroup = New("DiaGroup", tut.transform).transform;
        tut.diaAnim = Add<Animation>("DiaAnim", tut.transform);
        tut.label = Add<UILabel>("Label", tut.diaGroup);
        tut.zigBig = Add<UISprite>("ZigBig", tut.diaGroup);
        tut.zigSmall = Add<UISprite>("ZigSmall", tut.diaGroup);
        tut.doombadHead = Add<Animation>("Head", tut.diaGroup);
        Add<MeshRenderer>("HeadMesh", tut.doombadHead.transform);
        tut.next = New("Next", tut.diaGroup).transform;
        tut.arrow1 = Add<UISprite>("Arrow", New("ArrowParent", tut.transform).transform).transform;
        tut.speechSounds = new AudioClip[3];
        tut.dialogueDismisser = New("DialogueDismisser", tut.transform);
        tut.screamGroup = New("ScreamGroup", tut.transform);
        tut.nightHeaderGroup = New("NightHeader", tut.transform);
        tut.trapPlacementFailureTime = 2;
        tut.typeCharSpeed = 10000;
        return tut;
    }

    // The villain: body, desk and desk glow, each with a clip of clipLength seconds per state.
    public static Evilstein Villain(Transform parent, string tag, float clipLength)
    {
        Evilstein stein = Add<Evilstein>("Evilstein", parent, tag);
        stein.evilstein = Clips(Add<Animation>("Body", stein.transform), clipLength);
        stein.desk = Clips(Add<Animation>("Desk", stein.transform), clipLength);
        stein.deskGlow = Clips(Add<Animation>("DeskGlow", stein.transform), clipLength);
        stein.redFlash = New("RedFlash", stein.transform);
        return stein;
    }

    static Animation Clips(Animation anim, float length)
    {
        foreach (Evilstein.State s in Enum.GetValues(typeof(Evilstein.State)))
            anim.AddClip(new AnimationClip { length = length }, s.ToString());
        return anim;
    }

    // The popup a completed challenge shows.
    public static Challenge ChallengePopup()
    {
        Challenge popup = Add<Challenge>("ChallengePopup");
        popup.gameObject.AddComponent<Animation>();
        popup.icon = Add<UISprite>("Icon", popup.transform);
        popup.description = Add<UILabel>("Description", popup.transform);
        popup.header = Add<UILabel>("Header", popup.transform);
        popup.badge = Add<UISprite>("Badge", popup.transform);
        return popup;
    }

    // The store popup (one button group per Popup.Show) and its referrer.
    public static Popup BuildPopup(Transform root)
    {
        Popup popup = Add<Popup>("Popup", root);
        popup.gameObject.AddComponent<Animation>();
        popup.header = Add<UILabel>("Header", popup.transform);
        popup.description = Add<UILabel>("Description", popup.transform);
        popup.buttonGroups = new GameObject[6];
        for (int i = 0; i < 6; i++) popup.buttonGroups[i] = New(((Popup.Show)i).ToString(), popup.transform);
        popup.toShopButton = New("ToShop", popup.transform);
        popup.needGroup = New("Need", popup.transform);
        popup.iap = New("IAP", root);
        Add<PopupReferrer>("PopupReferrer", root, "PopupReferrer").popup = popup;
        popup.gameObject.SetActive(false);
        return popup;
    }

    // The second-confirm dialog and its referrer.
    public static SecondConfirm BuildSecondConfirm()
    {
        SecondConfirm confirm = Add<SecondConfirm>("SecondConfirm");
        confirm.description = Add<UILabel>("Description", confirm.transform);
        confirm.OkButton = Add<SecondConfirmButton>("Ok", confirm.transform);
        confirm.gameObject.SetActive(false);
        Add<SecondConfirmReferrer>("Referrer", null, "SecondConfirmReferrer").secondconfirm = confirm;
        return confirm;
    }

    // The flying monkey's prefab (Protos.flyingMonkey).
    public static void FlyingMonkeyProto()
    {
        FlyingMonkey monkey = Add<FlyingMonkey>("FlyingMonkey");
        monkey.gameObject.AddComponent<Rigidbody>().useGravity = false;
        monkey.startX = 40;
        monkey.speed = 60;
        Protos.flyingMonkey = Host.MakePrefab(monkey.gameObject).transform;
    }

    // Screen point whose drag lands a lifted trap on the tile (Construct.Tick raises it 1.5 units
    // above the finger).
    public Vector3 ScreenAt(Coords tile)
    {
        Vector3 world = Castle.GetWallCenter(tile) - new Vector3(0, 1.438326f + 1.5f, 0);
        return camera.WorldToScreenPoint(world);
    }

    public Vector3 ShelfPoint { get { return new Vector3(100, 20, 0); } }

    public static void Touch(Vector3 screen, TouchPhase phase = TouchPhase.Moved)
    {
        Touch t = new Touch();
        t.position = screen;
        t.phase = phase;
        Input.touches = new[] { t };
    }

    public static void NoTouch()
    {
        Input.touches = new Touch[0];
    }

    // Press the shelf icon, drag to the tile and let go there; frames run in between.
    public void DragToTile(TrapType type, Coords tile)
    {
        DragIcon icon = trapShelf.GetTrap(type);
        Touch(ShelfPoint, TouchPhase.Began);
        Host.Step();
        Host.SendMessageTo(icon.gameObject, "OnPress", true);
        Touch(ScreenAt(tile));
        Host.Run(2);
        Touch(ScreenAt(tile), TouchPhase.Ended);
        Host.SendMessageTo(icon.gameObject, "OnPress", false);
        Host.Step();
        NoTouch();
        Host.Step();
    }

    // Puts traps on the shelf and sends it into the night, so its icons can be dragged.
    public void ShelveForNight(params TrapType[] types)
    {
        foreach (TrapType t in types) trapShelf.ToggleTrap(t);
        trapShelf.ToGame();
        Host.RunFor(2.5f);
    }
}
