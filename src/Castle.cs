/*
 * Keeps a grid of `spaces` columns by `floors` rows for the active castle and converts between
 * grid coordinates and world positions, where a higher row index sits higher in the world. Refresh
 * rebuilds the shared static state in a fixed order: per-tile occupancy in three layers (floor,
 * wall, ceiling), then the tile-type table, each row's first and last non-empty column,
 * wall-delimited sections, and a flat neighbour graph for movement. Generate then turns that state
 * into one render mesh per row plus a single collider mesh built from quads. Placement checks
 * combine occupancy, tile types and row extents. SetFloorsPlayable shows or hides rows, counted
 * from the top row when `down` is set, and adds or removes fake floor pieces and chandeliers at
 * the edge of play.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Most state is static and describes the instance held in `castle`, so the static queries below
/// only give meaningful answers after Refresh has filled the tables for that instance.
/// </summary>
public class Castle : MonoBehaviour
{
    // all dimensions here are in world coordinate units, 1 unit = 1x1 cube
    const float wallAspect = 1.7872341F; // meters tall per meter wide
    public const float wallWidth = 3;
    /// <summary>
    /// With wallWidth 3 this is about 5.3617 units, the vertical distance between grid rows used by
    /// GetWallCenter and GetCoords.
    /// </summary>
    public const float wallHeight = wallWidth * wallAspect;
    public const float wallThick = 0.8F; // thickness, not width
    public const float wallInteriorThick = 0.5F; // thickness, not width
    public const float wallInteriorThickHalf = 0.25F; // thickness, not width
    public const float wallWidthHalf = wallWidth * 0.5F;
    /// <summary>
    /// Equals half of wallHeight, about 2.6808 units.
    /// </summary>
    public const float wallHeightHalf = wallWidth * wallAspect * 0.5F;
    public const float wallPartWidth = 0.90000004F; // thinner wall segments

    const float floorAspect = 0.31277534F; // meters thick per meter wide, for surfaces
    /// <summary>
    /// About 0.9383 units (3 * 0.31277534). Together with floorThick it gives the 1.4383 drop from
    /// a row's floor centre to the bottom of its floor.
    /// </summary>
    public const float floorOffset = wallWidth * floorAspect;
    public const float floorThick = 0.5F;

    const float outsideFloorAspect = 0.29141104F;
    public const float outsideFloorWidth = 5F;
    /// <summary>
    /// 5 * 0.29141104, about 1.457 units.
    /// </summary>
    public const float outsideFloorHeight = outsideFloorWidth * outsideFloorAspect;
    
    const float dirtAspect = 0.88304096F;
    public const float dirtWidth = 5F;
    /// <summary>
    /// 5 * 0.88304096, about 4.415 units.
    /// </summary>
    public const float dirtHeight = dirtWidth * dirtAspect;
    
    const float braceAspect = 0.24305555F;
    /// <summary>
    /// 3 * 0.24305555, about 0.729 units.
    /// </summary>
    public const float braceHeight = wallWidth * braceAspect; // uses disembodied wallwidth

    const float landingAspect = 0.42F;
    /// <summary>
    /// 3 * 0.42 = 1.26 units.
    /// </summary>
    public const float landingHeight = wallWidth * landingAspect;

    /// <summary>
    /// Mutable and shared by every static method here. Array sizes, centring in GetWallCenter,
    /// DownAdjust and the loops all read it, so it has to match floorsInternal before Refresh and
    /// Generate run.
    /// </summary>
    public static int floors = 9;
    public const int spaces = 10;

    [SerializeField]
    int floorsInternal = floors;
    public GameObject atlasesProto; // these need to be pre-loaded so that atlas textures get loaded into cache before game assets load
    public bool dungeon;
    public bool vacation;
    public MeshRenderer[] floorMeshes;

    /// <summary>
    /// Equals (0, -10, 0) because spaces is 10, so it is a distance in world units rather than a
    /// count of rows.
    /// </summary>
    public readonly static Vector3 ladderVacationOffset = new Vector3(0, -spaces, 0);

    /// <summary>
    /// Evaluates to about (0, 1.1883, 1.5). It is subtracted from a floor centre to place floor
    /// cross-section quads.
    /// </summary>
    public static Vector3 floorCrossSecOffset { get { return new Vector3(0, floorOffset + wallInteriorThickHalf, wallWidthHalf); } }

    public int floorsProp { get { return floorsInternal; } set { Castle.floors = value; floorsInternal = value; } }
    /// <summary>
    /// With the defaults this is 10 * 9 = 90 tiles, which is the size of neiLists.
    /// </summary>
    public static int countTiles { get { return spaces * floors; } }
    /// <summary>
    /// Flat tile types stored as ints at index y * spaces + x, the same layout as GetIndex.
    /// FindTiles reads it to build the `tiles` table.
    /// </summary>
    public int[] tilesp = new int[0]; // flipped in LevelKit
    public Colors[] colors;
    public Transform[] floorDecals;
    /// <summary>
    /// Section number per tile, filled by FindFloorSections and read through GetSection when the
    /// neighbour graph is built.
    /// </summary>
    byte[,] sectionMap = new byte[spaces, floors];
    /// <summary>
    /// FindFloorSections expects this array ordered the way RefreshWalls sorts it.
    /// </summary>
    public Construct[] walls = new Construct[0]; // refreshed in Levels.cs

    static float worldWidth { get { return spaces * wallWidth; } }
    static float worldHeight { get { return floors * wallHeight; } }

    /// <summary>
    /// Uses integer division, so the defaults give (5, 4).
    /// </summary>
    public static Coords center { get { return new Coords(spaces / 2, floors / 2); } }

    public static Castle castle;
    public MeshFilter floorProto;

    /// <summary>
    /// Three occupancy layers indexed [x, y]. In each slot the first construct registered stays
    /// until it is unoccupied.
    /// </summary>
    static Construct[,] occuFloor;
    static Construct[,] occuWall;
    static Construct[,] occuCeiling;
    public static Tile[,] tiles;
    static List<Vector3> vertices;
    static List<int> triangles;
    static List<Vector2> uvs;
    static List<Vector3> normals;
    /// <summary>
    /// First and last non-Empty column of each row, filled by RefreshFloorEnds. An all-Empty row
    /// gets start 10 and end -1.
    /// </summary>
    static int[] floorStarts;
    static int[] floorEnds;
    public static Coords[] ladderCoordsVacation;

    /// <summary>
    /// Shared storage for every tile's neighbour indices. Each NeiList names a contiguous slice of
    /// this list.
    /// </summary>
    static List<ushort> neis = new List<ushort>();
    static NeiList[] neiLists;

    public static void ClearOccupancy()
    {
        // Allocates new tables sized by the current floors value, so it must be called again
        // whenever floors changes, before anything calls Occupy.
        occuFloor = new Construct[spaces, floors];
        occuWall = new Construct[spaces, floors];
        occuCeiling = new Construct[spaces, floors];
        for (int y = 0; y < floors; y++)
        {
            for (int x = 0; x < spaces; x++)
            {
                occuFloor[x, y] = null;
                occuWall[x, y] = null;
                occuCeiling[x, y] = null;
            }
        }
    }

    /// <summary>
    /// Registers the construct only in slots that are still empty, so an existing occupant is kept.
    /// A big construct claims both the floor and wall slots. A construct with ceilingRequired also
    /// claims the ceiling, so a big construct with ceilingRequired can hold all three layers of one
    /// tile.
    /// </summary>
    public static void Occupy(Coords tile, Construct construct)
    {
        if (construct.big)
        {
            if (!occuFloor[tile.x, tile.y])
                occuFloor[tile.x, tile.y] = construct;
            if (!occuWall[tile.x, tile.y])
                occuWall[tile.x, tile.y] = construct;
        }
        else
        {
            switch (construct.verticalPlacement)
            {
                case VerticalPlacement.floor:
                    if (!occuFloor[tile.x, tile.y])
                        occuFloor[tile.x, tile.y] = construct;
                    break;
                case VerticalPlacement.wall:
                    if (!occuWall[tile.x, tile.y])
                        occuWall[tile.x, tile.y] = construct;
                    break;
                case VerticalPlacement.ceiling:
                    if (!occuCeiling[tile.x, tile.y])
                        occuCeiling[tile.x, tile.y] = construct;
                    break;
            }
        }
        if (construct.ceilingRequired && !occuCeiling[tile.x, tile.y])
            occuCeiling[tile.x, tile.y] = construct;
    }

    /// <summary>
    /// Mirrors Occupy but clears a slot only when it still holds this construct, so another
    /// occupant of the same slot is left in place.
    /// </summary>
    public static void Unoccupy(Coords tile, Construct construct)
    {
        if (construct.big)
        {
            if (occuFloor[tile.x, tile.y] == construct)
                occuFloor[tile.x, tile.y] = null;
            if (occuWall[tile.x, tile.y] == construct)
                occuWall[tile.x, tile.y] = null;
        }
        else
        {
            switch (construct.verticalPlacement)
            {
                case VerticalPlacement.floor:
                    if (occuFloor[tile.x, tile.y] == construct)
                        occuFloor[tile.x, tile.y] = null;
                    break;
                case VerticalPlacement.wall:
                    if (occuWall[tile.x, tile.y] == construct)
                        occuWall[tile.x, tile.y] = null;
                    break;
                case VerticalPlacement.ceiling:
                    if (occuCeiling[tile.x, tile.y] == construct)
                        occuCeiling[tile.x, tile.y] = null;
                    break;
            }
        }
        if (construct.ceilingRequired && occuCeiling[tile.x, tile.y] == construct)
            occuCeiling[tile.x, tile.y] = null;
    }

    /// <summary>
    /// Treats any tile outside the row's extent as occupied, so placement checks refuse it. The
    /// tile must be inside the grid because the tables and row extents are indexed directly.
    /// </summary>
    public static bool IsOccupied(Coords tile, VerticalPlacement placement)
    {
        bool inCastle = IsInCastle(tile);
        bool occuTru = false;
        switch (placement)
        {
            case VerticalPlacement.floor:
                // A Unity object converts to true only when it is non-null and not destroyed.
                occuTru = occuFloor[tile.x, tile.y];
                break;
            case VerticalPlacement.wall:
                occuTru = occuWall[tile.x, tile.y];
                break;
            case VerticalPlacement.ceiling:
                occuTru = occuCeiling[tile.x, tile.y];
                break;
        }
        if (!inCastle || occuTru)
            return true;
        return false;
    }

    public static bool IsInBounds(Coords tile)
    {
        return
            tile.x >= 0 && tile.y >= 0 &&
            tile.x < spaces && tile.y < floors;
    }

    /// <summary>
    /// Returns null for a tile outside the grid, or when ClearOccupancy has not yet created the
    /// tables.
    /// </summary>
    public static Construct GetConstruct(Coords tile, VerticalPlacement placement)
    {
        if (!IsInBounds(tile) ||
            occuFloor == null)
            return null;
        switch (placement)
        {
            case VerticalPlacement.floor:
                return occuFloor[tile.x, tile.y];
            case VerticalPlacement.wall:
                return occuWall[tile.x, tile.y];
            case VerticalPlacement.ceiling:
                return occuCeiling[tile.x, tile.y];
        }
        return null;
    }

    /// <summary>
    /// Looks through the layers in the order floor, wall, ceiling and returns the first occupant it
    /// finds.
    /// </summary>
    public static Construct GetConstruct(Coords tile)
    {
        Construct construct;
        if (IsInBounds(tile))
        {
            construct = occuFloor[tile.x, tile.y];
            if (construct)
                return construct;
            construct = occuWall[tile.x, tile.y];
            if (construct)
                return construct;
            construct = occuCeiling[tile.x, tile.y];
            if (construct)
                return construct;
        }
        return null;
    }

    /// <summary>
    /// Chooses one of the tile's occupants by where the touch falls within the tile's vertical
    /// band.
    /// </summary>
    public static Construct GetConstruct(Vector3 touchOnPlane)
    {
        Coords coords = GetCoords(touchOnPlane);
        if (!IsInBounds(coords))
            return null;
        Vector3 offset = touchOnPlane - GetWallCenter(coords);
        // delta is the height above the bottom of this row's band. The band spans wallHeight,
        // about 5.36, and wallAspect (about 1.787) is exactly one third of it because wallWidth is
        // 3. For example, a touch at the wall centre gives delta of about 0 + 2.68 + 0.94 + 0.5 =
        // 4.12, which falls in the upper third.
        float delta = offset.y + wallHeightHalf + floorOffset + floorThick;
        bool lower = delta < wallAspect;
        bool middle = (delta < wallAspect * 2) && !lower;
        bool upper = !lower && !middle;
        Construct floor = GetConstruct(coords, VerticalPlacement.floor);
        Construct wall = GetConstruct(coords, VerticalPlacement.wall);
        Construct ceiling = GetConstruct(coords, VerticalPlacement.ceiling);
        bool hasFloor = floor;
        bool hasWall = wall;
        bool hasCeiling = ceiling;
        int numHas = (hasFloor ? 1 : 0) + (hasWall ? 1 : 0) + (hasCeiling ? 1 : 0);
        switch (numHas)
        {
            case 0:
                return null;
            case 1:
                if (hasFloor) return floor;
                if (hasWall) return wall;
                if (hasCeiling) return ceiling;
                break;
            case 2:
                // When only floor and ceiling are present the band is split at half height (about
                // 2.68) instead of into thirds.
                if (hasFloor && hasCeiling)
                    return delta < wallHeightHalf ? floor : ceiling;
                // If the wall is one of the two occupants, the floor wins only in the lower third
                // and the ceiling only in the upper third. Everything else goes to the wall.
                if (hasFloor && lower)
                    return floor;
                if (hasCeiling && upper)
                    return ceiling;
                return wall;
            case 3:
                if (lower)
                    return floor;
                if (upper)
                    return ceiling;
                return wall;
        }
        return null;
    }

    /// <summary>
    /// When floorRequired is set, the tile in row y-1 must exist, lie inside its row's extent, be
    /// in play and not be Empty. The &amp;&amp; chain stops at the bounds check before IsInCastle
    /// indexes floorStarts.
    /// </summary>
    public static bool CanPlaceFloor(Coords coords, bool floorRequired)
    {
        bool bottomFloor = true;
        Coords belowCoords = coords - new Coords(0, 1);
        if (floorRequired)
            bottomFloor = IsInBounds(belowCoords) && IsInCastle(belowCoords) && IsInPlay(belowCoords.y) && GetTile(belowCoords) != Tile.Empty;
        Tile here = GetTile(coords);
        return
            !ScreamMachineIsAt(coords) && 
            !IsOccupied(coords, VerticalPlacement.floor) &&
            here != Tile.LadderTop && here != Tile.Gap && bottomFloor;
    }

    /// <summary>
    /// With ceilingRequired set, placement is refused when the tile in row y+1 is a Gap. A tile
    /// outside the grid reads as Empty there, so it does not block placement.
    /// </summary>
    public static bool CanPlaceCeiling(Coords coords, bool ceilingRequired = false)
    {
        Tile upper = GetTile(coords + new Coords(0, 1));
        return
            !ScreamMachineIsAt(coords) && 
            !IsOccupied(coords, VerticalPlacement.ceiling) && 
            !(ceilingRequired && upper == Tile.Gap);
    }

    /// <summary>
    /// Unless ignoreWindows is set, a tile whose origin holds a VacationWindow is refused.
    /// </summary>
    public static bool CanPlaceWall(Coords coords, bool ignoreWindows = false)
    {
        return
            !ScreamMachineIsAt(coords) && 
            !IsOccupied(coords, VerticalPlacement.wall) && 
            (ignoreWindows ? true : HasWall(coords));
    }

    /// <summary>
    /// Searches the scene for VacationWindow-tagged objects on every call, so its cost grows with
    /// the number of tagged objects. It returns false as soon as one window's origin matches.
    /// </summary>
    public static bool HasWall(Coords coords)
    {
        foreach (GameObject window in GameObject.FindGameObjectsWithTag("VacationWindow"))
            if (window.GetComponent<Construct>().GetOrigin() == coords)
                return false;
        return true;
    }

    /// <summary>
    /// Game.game.screamMachine is dereferenced without a check and must be set. The second machine
    /// is optional.
    /// </summary>
    public static bool ScreamMachineIsAt(Coords coords)
    {
        Construct sm = Game.game.screamMachine;
        Construct sm2 = Game.game.screamMachine2;
        return (coords == sm.GetOrigin()) || (sm2 && coords == sm2.GetOrigin());
    }

    /// <summary>
    /// Returns whatever sits in the column just left of the row's first non-Empty tile. It returns
    /// null when the row starts at column 0.
    /// </summary>
    public static Construct GetLeftWindow(int floor)
    {
        int start = GetFloorStart(floor);
        if (start > 0)
            return GetConstruct(new Coords(start - 1, floor));
        return null;
    }

    /// <summary>
    /// Returns the occupant just right of the row's last non-Empty tile. It returns null when the
    /// row already ends at column spaces - 1.
    /// </summary>
    public static Construct GetRightWindow(int floor)
    {
        int end = GetFloorEnd(floor);
        if (end < spaces - 1)
            return GetConstruct(new Coords(end + 1, floor));
        return null;
    }

    /// <summary>
    /// Starts from tilesp and overrides it from occupancy, so it must run after every construct is
    /// registered. A Ladder or Door tag on the tile's first occupant sets Ladder or Door. A ladder
    /// in row y-1 then overrides that with LadderTop, because that check comes last.
    /// </summary>
    static void FindTiles ()
    {
        tiles = new Tile[spaces, floors];
        for (int y = 0; y < floors; y++)
        {
            for (int x = 0; x < spaces; x++)
            {
                Coords coords = new Coords(x, y);
                Tile tile = (Tile) castle.tilesp[y * spaces + x];
                Construct construct = GetConstruct(new Coords(x, y));
                if (construct)
                {
                    if (construct.tag == "Ladder")
                        tile = Tile.Ladder;
                    else if (construct.tag == "Door")
                        tile = Tile.Door;
                }
                Coords above = coords - new Coords(0, 1);
                if (IsInBounds(above))
                {
                    construct = GetConstruct(above);
                    if (construct && construct.tag == "Ladder")
                        tile = Tile.LadderTop;
                }
                tiles[x, y] = tile;
            }
        }
    }

    /// <summary>
    /// Gap toggles to Basic. Any other value becomes Gap. Only tilesp changes, so `tiles` and the
    /// neighbour graph reflect the edit only after the next Refresh.
    /// </summary>
    public void FlipGap(Coords coords)
    {
        int index = GetIndex(coords);
        int tile = tilesp[index];
        int ni = tile == (int)Tile.Gap ? (int)Tile.Basic : (int)Tile.Gap;
        tilesp[index] = ni;
    }

    public void FlipEmpty(Coords coords) // hack for dungeon fireplace
    {
        // Acts only when exactly one horizontal neighbour is Empty. When both neighbours are Empty
        // or neither is, nothing changes.
        if ((GetTile(coords + new Coords(-1, 0)) != Tile.Empty && 
             GetTile(coords + new Coords(1, 0)) != Tile.Empty) || 
            (GetTile(coords + new Coords(-1, 0)) == Tile.Empty && 
             GetTile(coords + new Coords(1, 0)) == Tile.Empty))
            return;
        int index = GetIndex(coords);
        int tilep = tilesp[index];
        // Raw value 0 becomes 1, and any other value becomes 0.
        int ni = tilep == 0 ? 1 : 0;
        tilesp[index] = ni;
    }
    
    /// <summary>
    /// Anything outside the grid reads as Empty, which lets callers probe x-1, x+1 or y-1 without
    /// their own bounds checks.
    /// </summary>
    public static Tile GetTile(Coords coords)
    {
        return IsInBounds(coords) ? tiles[coords.x, coords.y] : Tile.Empty;
    }

    public static bool IsWalkable(Coords coords)
    {
        Tile tile = GetTile(coords);
        return tile != Tile.Empty && tile != Tile.Gap;
    }

    public static bool IsSolidFloor(Coords coords)
    {
        Tile tile = GetTile(coords);
        return tile == Tile.Basic || tile == Tile.Door || tile == Tile.Ladder;
    }

    public static void RefreshCastleReference()
    {
        castle = FindObjectOfType(typeof(Castle)) as Castle;
    }

    /// <summary>
    /// Writes the default layout. With the default 10 columns, rows 0 to 2 (fewer when floors is
    /// smaller) get Empty in columns 0-1 and 8-9 and Basic in columns 2-7. Every higher row is
    /// Basic across all columns.
    /// </summary>
    public static void RefreshTilesp()
    {
        castle.tilesp = new int[spaces * floors];
        int y = 0;
		for (; y < Mathf.Min(3, floors); y++)
        {
            for (int x = 0; x < 2; x++)
                castle.tilesp[GetIndex(new Coords(x, y))] = (int)Tile.Empty;
            for (int x = 8; x < spaces; x++)
                castle.tilesp[GetIndex(new Coords(x, y))] = (int)Tile.Empty;
            for (int x = 2; x < 8; x++)
                castle.tilesp[GetIndex(new Coords(x, y))] = (int)Tile.Basic;
        }
		for (y = Mathf.Min(3, floors); y < floors; y++)
            for (int x = 0; x < spaces; x++)
                castle.tilesp[GetIndex(new Coords(x, y))] = (int)Tile.Basic;
    }

    /// <summary>
    /// The integer Random.Range excludes its upper bound, so each row gets a value from 0 to 4.
    /// </summary>
    public static void RefreshColors()
    {
        castle.colors = new Colors[floors];
        for (int y = 0; y < floors; y++)
            castle.colors[y] = (Colors) Random.Range(0, 5);
    }

    public static void RefreshFloorDecals()
    {
        // Leaves every entry null. SetFloorsPlayable and Unload dereference each entry, so the
        // entries have to be assigned before either runs.
        castle.floorDecals = new Transform[floors];
    }

    /// <summary>
    /// Must run after FindTiles. In the default layout rows 0 to 2 get start 2 and end 7. A row
    /// with no non-Empty tile ends with start 10 and end -1, so IsInCastle is false for every
    /// column in that row.
    /// </summary>
    public static void RefreshFloorEnds()
    {
        floorStarts = new int[floors];
        floorEnds = new int[floors];
        for (int y = 0; y < floors; y++)
        {
            int x = -1;
            // The scan starts at -1, but GetTile reads out-of-bounds columns as Empty, so the
            // start found is at least 0. The same holds for the reverse scan starting at spaces.
            for (; x < spaces; x++)
            {
                Coords coords = new Coords(x, y);
                if (GetTile(coords) != Tile.Empty)
                    break;
            }
            floorStarts[y] = x;

            x = spaces;
            for (; x >= 0; x--)
            {
                Coords coords = new Coords(x, y);
                if (GetTile(coords) != Tile.Empty)
                    break;
            }
            floorEnds[y] = x;
        }
    }

    /// <summary>
    /// The sort order comes from Construct's own comparison. FindFloorSections only counts a wall
    /// when it meets them in row-major order.
    /// </summary>
    public static void RefreshWalls()
    {
        RefreshCastleReference();
        GameObject[] objects = GameObject.FindGameObjectsWithTag("Wall");
        castle.walls = new Construct[objects.Length];
        for (int i = 0; i < objects.Length; i++)
            castle.walls[i] = objects[i].GetComponent<Construct>();
        System.Array.Sort(castle.walls);
    }

    /// <summary>
    /// The steps depend on each other in this order. Occupancy must be filled before FindTiles
    /// reads tags, tiles before the row extents, and extents and sections before FindTileNeighbors,
    /// which uses IsInCastle and GetSection. castle.walls is not rebuilt here, so RefreshWalls has
    /// to run first whenever walls change.
    /// </summary>
    public static void Refresh()
    {
        castle = FindObjectOfType(typeof(Castle)) as Castle;
        Construct[] constructs = FindObjectsOfType(typeof(Construct)) as Construct[];
        ClearOccupancy();
        foreach (Construct construct in constructs)
        {
            construct.OriginFromXY();
            construct.Place();
        }
        FindTiles();
        RefreshFloorEnds();
        castle.FindFloorSections();
        FindTileNeighbors();
        GameObject[] ladders = GameObject.FindGameObjectsWithTag("VacationLadder");
        ladderCoordsVacation = new Coords[ladders.Length];
        for (int i = 0; i < ladders.Length; i++)
            ladderCoordsVacation[i] = ladders[i].GetComponent<Construct>().GetOrigin();
    }

    public void Initialize()
    {
        castle = this;
        // The static floors must be updated before Refresh and Generate, because both size their
        // arrays and loops by it.
        floors = floorsInternal;
        Refresh();
        Generate();
    }

    void Awake()
    {
        castle = this;
        Initialize();
        // Every row starts hidden, with count 0 and upward order.
        SetFloorsPlayable(0);
    }

    void Update()
    {
        // Constructs and minions advance only while no PauseGroup-tagged object exists.
        if (!GameObject.FindGameObjectWithTag("PauseGroup"))
        {
            Construct.Tick();
            Minion.Tick();
        }
    }

    /// <summary>
    /// Visits the three layers by casting 0, 1 and 2 to VerticalPlacement. A shown floor-layer Door
    /// is refreshed. In downward mode, a construct whose origin lies outside its row's extent is
    /// hidden again even when show is set.
    /// </summary>
    static void ShowConstructs(Coords coords, bool show, bool down)
    {
        for (int layer = 0; layer < 3; layer++)
        {
            VerticalPlacement vp = (VerticalPlacement)layer;
            Construct construct = GetConstruct(coords, vp);
            if (construct)
            {
                Jive.Show(construct.transform, show);
                if (show &&
                    vp == VerticalPlacement.floor)
                {
                    Door door = construct.GetComponent<Door>();
                    if (door)
                        door.Refresh();
                }
                if (down && !IsInCastle(construct.GetOrigin()))
                    Jive.Show(construct.transform, false);
            }
        }
    }

    /// <summary>
    /// After DownAdjust, the first `count` rows are shown and the rest hidden. For example, with
    /// floors 9, count 2 and down set, rows 8 and 7 are shown. Meshes, decals and constructs are
    /// all switched.
    /// </summary>
    public static void SetFloorsPlayable(int count, bool down = false, bool noGapStep = false)
    {
        for (int i = 0; i < count; i++)
            castle.floorMeshes[DownAdjust(down, i)].enabled = true;
        for (int i = count; i < floors; i++)
            castle.floorMeshes[DownAdjust(down, i)].enabled = false;
        for (int i = 0; i < count; i++)
            castle.floorDecals[DownAdjust(down, i)].gameObject.SetActive(true);
        for (int i = count; i < floors; i++)
            castle.floorDecals[DownAdjust(down, i)].gameObject.SetActive(false);
        for (int y = 0; y < count; y++)
            for (int x = 0; x < spaces; x++)
                ShowConstructs(new Coords(x, DownAdjust(down, y)), true, down);
        for (int y = count; y < floors; y++)
            for (int x = 0; x < spaces; x++)
                ShowConstructs(new Coords(x, DownAdjust(down, y)), false, down);
        if (Game.game && Game.game.screamMachine)
        {
            // The tile's first occupant at the scream machine's origin is hidden whatever the row
            // state.
            Construct window = GetConstruct(Game.game.screamMachine.GetOrigin());
            if (window)
                Jive.Show(window.transform, false);
        }
        if (noGapStep)
            return;
        if (down)
        {
            // newFake is the lowest revealed row. For example, floors 9 and count 2 give row 7.
            // With count 0 it is 9, which lies outside the grid, so no fake floors are made and
            // the step after it returns.
            int newFake = DownAdjust(true, count - 1);
            for (int x = 0; x < spaces; x++)
            {
                Coords coords = new Coords(x, newFake);
                Tile tile = GetTile(coords);
                if (tile == Tile.Gap ||
                    (tile == Tile.LadderTop && 
                        GetConstruct(new Coords(x, newFake),
                        VerticalPlacement.ceiling) == null))
                {
                    // A LadderTop without a ceiling occupant gets a fake floor in patch mode, and
                    // a Gap gets a plain fake floor. Its quad follows the same light/dark and
                    // vacation choice as the generated floors.
                    bool patch = tile == Tile.LadderTop;
                    Transform fakeObject = Instantiate(Protos.fakeFloor) as Transform;
                    Construct fakeConstruct = fakeObject.GetComponent<Construct>();
                    fakeConstruct.SetOrigin(coords);
                    fakeConstruct.Place();
                    fakeObject.GetComponent<FakeFloor>().Initialize(Quads.GetQuad(
                        FloorIsLight(x, newFake) ? (castle.vacation ? QuadID.floorVacLight : QuadID.floorLight) :
                            (castle.vacation ? QuadID.floorVacDark : QuadID.floorDark),
                        castle.colors[newFake]), patch);
                }
            }
            // Moves back to the row revealed before this one. Any FakeFloor found in that row's
            // floor layer is destroyed there.
            newFake++;
            if (newFake >= floors)
                return;
            for (int x = 0; x < spaces; x++)
            {
                Construct construct = GetConstruct(new Coords(x, newFake), VerticalPlacement.floor);
                if (construct)
                {
                    FakeFloor fakeFloor = construct.GetComponent<FakeFloor>();
                    if (fakeFloor)
                        fakeFloor.Destroy();
                }
            }
        }
        else
        {
            // Upward mode: in the new top row, count - 1, a chandelier is placed under every Gap
            // in row count that has no ceiling occupant yet. The chandelier layer in row count - 2
            // is then exploded and removed. For example, count 3 adds chandeliers to row 2 and
            // clears those in row 1.
            int newSolid = count - 1;
            if (newSolid + 1 >= floors) // bottom floor
            {
            }
            else
            {
                for (int x = 0; x < spaces; x++)
                {
                    Coords coords = new Coords(x, newSolid + 1);
                    Tile tile = GetTile(coords);
                    if (tile == Tile.Gap && GetConstruct(new Coords(x, newSolid), VerticalPlacement.ceiling) == null)
                    {
                        Transform chandelierObject = Instantiate(Protos.chandelier) as Transform;
                        Construct chandelierConstruct = chandelierObject.GetComponent<Construct>();
                        chandelierConstruct.SetOrigin(new Coords(x, newSolid));
                        chandelierConstruct.Place();
                    }
                }
            }
            newSolid = count - 2;
            if (newSolid < 0) // top floor (or only floor)
                return;
            for (int x = 0; x < spaces; x++)
            {
                Construct construct = GetConstruct(new Coords(x, newSolid), VerticalPlacement.ceiling);
                if (construct && construct.gameObject.layer == Layers.chandelier)
                {
                    Game.Explosion(construct.center);
                    Destroy(construct.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Mirrors the row index when down is set. With floors 9, row 0 maps to 8 and row 8 maps to 0.
    /// </summary>
    public static int DownAdjust (bool down, int floor)
    {
        return down ? floors - (floor + 1) : floor;
    }

    /// <summary>
    /// Going down, the playable rows are the last `playableFloors` rows. For example, floors 9 with
    /// 3 playable gives rows 6, 7 and 8.
    /// </summary>
    public static bool IsInPlay(int floor)
    {
        int playableFloors = Game.floorsPlayable;
        return
            ((!Game.down) && floor < playableFloors) ||
            ((Game.down) && floor > floors - playableFloors - 1 && floor < floors);
    }

    public static bool FloorVisible(int floor)
    {
        return castle.floorMeshes[floor].enabled;
    }

    /// <summary>
    /// Destroys decals, then every occupant, then this object. A construct held in several slots is
    /// destroyed only once, because a destroyed Unity object then tests false.
    /// </summary>
    public void Unload()
    {
        foreach (Transform decal in floorDecals)
            DestroyImmediate(decal.gameObject);
        for (int y = 0; y < floors; y++)
        {
            for (int x = 0; x < spaces; x++)
            {
                Construct destroy = occuFloor[x, y];
                if (destroy)
                    DestroyImmediate(destroy.gameObject);
                destroy = occuWall[x, y];
                if (destroy)
                    DestroyImmediate(destroy.gameObject);
                destroy = occuCeiling[x, y];
                if (destroy)
                    DestroyImmediate(destroy.gameObject);
            }
        }
        DestroyImmediate(gameObject);
    }

    public static void Generate()
    {
        castle.GenerateInternal();
    }

    public static void Degenerate()
    {
        castle.DegenerateInternal();
    }

    /// <summary>
    /// Removes the render and collider meshes and destroys every child object, leaving only this
    /// object.
    /// </summary>
    public void DegenerateInternal ()
    {
        GetComponent<MeshFilter>().sharedMesh = null;
        GetComponent<MeshCollider>().sharedMesh = null;
        Transform[] remove = GetComponentsInChildren<Transform>();
        foreach (Transform rem in remove)
            if (rem != transform)
                DestroyImmediate(rem.gameObject);
    }

    /// <summary>
    /// Appends four vertices in the order lower-left, upper-left, upper-right, lower-right, plus
    /// two triangles over them. A ccw quad lists the same triangles in reverse order, which flips
    /// the side it faces. The normal and uv lists line up with the vertex list only while every
    /// quad added defines them.
    /// </summary>
    void AddQuad(Quad quad, Vector3 origin)
    {
        int index = vertices.Count;
        if (quad.ccw)
        {
            triangles.Add(index + 3);
            triangles.Add(index + 2);
            triangles.Add(index + 1);
            triangles.Add(index + 1);
            triangles.Add(index);
            triangles.Add(index + 3);
        }
        else
        {
            triangles.Add(index);
            triangles.Add(index + 1);
            triangles.Add(index + 2);
            triangles.Add(index + 2);
            triangles.Add(index + 3);
            triangles.Add(index);
        }
        vertices.Add(origin + quad.pll);
        vertices.Add(origin + quad.pul);
        vertices.Add(origin + quad.pur);
        vertices.Add(origin + quad.plr);
        if (quad.normalDefined)
        {
            normals.Add(quad.normal);
            normals.Add(quad.normal);
            normals.Add(quad.normal);
            normals.Add(quad.normal);
        }
        if (quad.uvDefined)
        {
            uvs.Add(quad.uvll);
            uvs.Add(quad.uvul);
            uvs.Add(quad.uvur);
            uvs.Add(quad.uvlr);
        }
    }

    /// <summary>
    /// The first non-Empty column of row 0, which is column 2 in the default layout.
    /// </summary>
    public static Coords doorCoords
    {
        get
        {
            return new Coords(floorStarts[0], 0);
        }
    }

    /// <summary>
    /// With the defaults this is (5, 8), the middle column of the top row.
    /// </summary>
    public static Coords ladderCoords
    {
        get
        {
            return new Coords(spaces / 2, floors - 1);
        }
    }

    /// <summary>
    /// True only for the column directly outside either end of the row. For example, with start 2
    /// and end 7, columns 1 and 8 are edges.
    /// </summary>
    static bool IsEdge(Coords coords)
    {
        int start = floorStarts[coords.y];
        int end = floorEnds[coords.y];
        return start == coords.x + 1 || end == coords.x - 1;
    }

    /// <summary>
    /// Requires y inside the grid, since floorStarts is indexed directly. x itself may lie outside
    /// the grid.
    /// </summary>
    public static bool IsInCastle(Coords coords)
    {
        return !(coords.x < floorStarts[coords.y] || coords.x > floorEnds[coords.y]);
    }

    /// <summary>
    /// For the column left of the row, 2.1 is passed as Shift's first amount. For the column right
    /// of it, -2.1 is passed as the second amount. Every other column keeps the quad unchanged.
    /// </summary>
    static Quad AdjustForEdge(Quad quad, Coords coords)
    {
        int start = floorStarts[coords.y];
        int end = floorEnds[coords.y];
        if (start == coords.x + 1)
            quad = Quads.Shift(quad, 2.1F, 0);
        else if (end == coords.x - 1)
            quad = Quads.Shift(quad, 0, -2.1F);
        return quad;
    }

    /// <summary>
    /// Negates the normal and toggles winding so the same four points face the other way. AddQuad
    /// reads ccw to choose the triangle order.
    /// </summary>
    static Quad Flip(Quad quad)
    {
        Quad newQuad = quad;
        newQuad.normal = -quad.normal;
        newQuad.ccw = !newQuad.ccw;
        return newQuad;
    }

    /// <summary>
    /// Makes a checkerboard. For example, (0, 0) compares 1 with 0 and is dark, while (1, 0)
    /// compares 0 with 0 and is light.
    /// </summary>
    static bool FloorIsLight(int x, int y)
    {
        return (x + 1) % 2 == y % 2;
    }

    /// <summary>
    /// Needs floorStarts, floorEnds, tiles and colors from Refresh and RefreshColors. It builds a
    /// render mesh per row into child objects, then a single collider mesh for all rows, reusing
    /// the static lists, which it releases at the end.
    /// </summary>
    public void GenerateInternal()
    {
        Transform[] remove = GetComponentsInChildren<Transform>();
        foreach (Transform rem in remove)
            if (rem != transform)
                DestroyImmediate(rem.gameObject);
        floorMeshes = new MeshRenderer[floors];
        // my little trick to preload some atlases
        GameObject preAtlases = Instantiate(atlasesProto) as GameObject;
        Quads.Initialize();
        DestroyImmediate(preAtlases);
        // go
        vertices = new List<Vector3>();
        triangles = new List<int>();
        uvs = new List<Vector2>(); // inserted everywhere because it is assumed many quads will be textured, at least in principle
        normals = new List<Vector3>();
        for (int y = 0; y < floors; y++)
        {
            MeshFilter floor = Instantiate(floorProto, Vector3.zero, Quaternion.identity) as MeshFilter;
            floor.transform.parent = transform;
            floorMeshes[y] = floor.GetComponent<MeshRenderer>();
            // Rows 0 to 2 extend one column past each end of the row, so their loops cover start -
            // 1 through end + 1.
            int wallAdjust = y >= 3 ? 0 : 1;
            Colors color = colors[y];
            for (int x = floorStarts[y] - wallAdjust; x <= floorEnds[y] + wallAdjust; x++)
            {
                Coords coords = new Coords(x, y);
                Quad quad = new Quad();
                // The wall quad sits floorOffset + floorThick below the wall centre and one
                // wallWidth further along z.
                Vector3 origin = GetWallCenter(coords) + new Vector3(0, -(floorOffset + floorThick), wallWidth);
                quad = AdjustForEdge(Quads.GetQuad(dungeon ? QuadID.wallDark : vacation ? QuadID.wallVac : QuadID.wall, color), coords);
                AddQuad(quad, origin);
                origin = GetFloorCenter(coords);
                // The extra edge columns get an empty-floor quad. Gap and LadderTop tiles get no
                // regular floor quad.
                if (IsEdge(coords))
                {
                    quad = AdjustForEdge(Quads.GetQuad(QuadID.floorEmpty, color), coords);
                    AddQuad(quad, origin);
                }
                else if (tiles[x, y] != Tile.Gap && tiles[x, y] != Tile.LadderTop)
                {
                    quad = Quads.GetQuad(FloorIsLight(x, y) ? (vacation ? 
                        QuadID.floorVacLight : 
                        QuadID.floorLight) : 
                        (vacation ? QuadID.floorVacDark : QuadID.floorDark), color);
                    AddQuad(quad, origin);
                }
                else if (tiles[x, y] == Tile.LadderTop)
                {
                    // The landing quad is shifted half a wall width along z from the floor centre.
                    origin += new Vector3(0, 0, wallWidthHalf);
                    quad = Quads.GetQuad(QuadID.landing, color);
                    AddQuad(quad, origin);
                }
                else if (tiles[x, y] == Tile.Gap)
                {
                    // no visual - middle of a gap on a lower floor
                }
            }
            // Floor cross-sections are drawn for rows above 0, and for row 0 too when
            // Game.vacation is set.
            if (y > 0 || Game.vacation)
            {
                int lowerX = floorStarts[y] - wallAdjust;
                int upperX = floorEnds[y] + wallAdjust;
                // sides
                GenerateRoofOfFloorBelow(dungeon ? y + 1 : y);
                for (int x = lowerX; x <= upperX; x++)
                {
                    Coords coords = new Coords(x, y);
                    if (IsEdge(coords) || (tiles[x, y] != Tile.Gap && tiles[x, y] != Tile.LadderTop))
                    {
                        // In vacation mode, row 0 leaves the cross-section out where a vacation
                        // ladder stands.
                        if (Game.vacation && y == 0 && Jive.Contains(ladderCoordsVacation, coords))
                            continue;
                        Vector3 origin = GetFloorCenter(coords) - floorCrossSecOffset;
                        Quad quad = Quads.GetQuad(QuadID.floorCrossSection, Colors.none);
                        AddQuad(AdjustForEdge(quad, coords), origin);
                    }
                }
            }
            // Runs twice, with side -1 for the left end and 1 for the right end. For example, on
            // the right end the offset is 1.5 + 0.4 = 1.9 from the wall centre for rows 3 and up,
            // and 1.5 + 0.9 + 0.4 = 2.8 for rows 0 to 2.
            for (int side = -1; side <= 1; side += 2)
            {
                int x = side == -1 ? floorStarts[y] : floorEnds[y];
                Coords coords = new Coords(x, y);
                float xPos = GetWallCenter(coords).x + side * (wallWidthHalf + (y >= 3 ? 0 : wallPartWidth) + 0.4F);
                float yPos = GetWallCenter(coords).y - (floorOffset + floorThick);
                Vector3 position = new Vector3(xPos, yPos, -wallWidthHalf);
                AddQuad(Quads.GetQuad(QuadID.wallCrossSection, Colors.none), position);
            }
            // Each row becomes its own mesh, and the lists are cleared so the next row starts
            // empty. Normals collected for the row are not assigned to its mesh.
            Mesh mesh = new Mesh();
            mesh.vertices = vertices.ToArray();
            mesh.triangles = triangles.ToArray();
            mesh.uv = uvs.ToArray();
            floor.sharedMesh = mesh;
            vertices.Clear();
            triangles.Clear();
            uvs.Clear();
            normals.Clear();
        }
        Mesh all = new Mesh();
        all.vertices = vertices.ToArray();
        all.triangles = triangles.ToArray();
        all.uv = uvs.ToArray();
        GetComponent<MeshFilter>().sharedMesh = all;
        vertices.Clear();
        triangles.Clear();
        // The collider pass covers the same columns as the render pass.
        for (int y = 0; y < floors; y++)
        {
            int wallAdjust = y >= 3 ? 0 : 1;
            for (int x = floorStarts[y] - wallAdjust; x <= floorEnds[y] + wallAdjust; x++)
            {
                Coords coords = new Coords(x, y);
                Tile tile = GetTile(coords);
                Vector3 origin = GetFloorCenter(coords);
                // A Gap or LadderTop tile gets vertical collider faces only toward neighbours that
                // are solid. For example, in Basic, Gap, Basic the gap tile gets one face at its
                // left edge and a flipped one at its right edge.
                if (tile == Tile.Gap || tile == Tile.LadderTop)
                {
                    Quad quad = Quads.GetQuad(QuadID.floorColliderCrossSection, Colors.none);
                    Tile lefty = GetTile(coords - new Coords(1, 0));
                    Tile righty = GetTile(coords + new Coords(1, 0));
                    if (lefty != Tile.Gap && lefty != Tile.LadderTop)
                        AddQuad(quad, origin - new Vector3(wallWidthHalf, 0, 0));
                    if (righty != Tile.Gap && righty != Tile.LadderTop)
                        AddQuad(Flip(quad), origin + new Vector3(wallWidthHalf, 0, 0));
                }
                else
                {
                    // A solid tile gets a top surface and a flipped copy 0.5 lower, matching
                    // floorThick.
                    Quad up = AdjustForEdge(Quads.GetQuad(QuadID.floorCollider, Colors.none), coords);
                    AddQuad(up, origin);
                    AddQuad(Flip(up), origin - new Vector3(0, 0.5F, 0));
                }
                // When row y+1 exists but this column lies outside its extent, a downward-facing
                // collider closes the underside of row y+1 at this column.
                coords += new Coords(0, 1);
                origin = GetFloorCenter(coords) - new Vector3(0, floorOffset + floorThick, 0);
                if (IsInBounds(coords) && !IsInCastle(coords))
                {
                    Quad down = Quads.GetQuad(QuadID.floorCollider, Colors.none);
                    AddQuad(Flip(down), origin);
                }
            }
            // side takes the values -1 and 1. Each end of the row gets its wall collider twice,
            // once per facing, so it works from both sides.
            for (int side = -1; side <= 2; side += 2)
            {
                Vector3 wallCenter = GetWallCenter(new Coords(side == -1 ? floorStarts[y] : floorEnds[y], y));
                Vector3 pos = new Vector3(wallCenter.x + side * (wallWidthHalf + wallPartWidth * wallAdjust), wallCenter.y - (floorOffset + floorThick), 0);
                Quad wall = Quads.GetQuad(QuadID.wallCollider, Colors.none);
                AddQuad(wall, pos);
                AddQuad(Flip(wall), pos);
            }
        }
        // Only the collider mesh receives normals. The lists are then released, so AddQuad can
        // only run again inside the next Generate.
        all = new Mesh();
        all.vertices = vertices.ToArray();
        all.triangles = triangles.ToArray();
        all.normals = normals.ToArray();
        GetComponent<MeshCollider>().sharedMesh = all;
        vertices = null;
        triangles = null;
        uvs = null;
        normals = null;
    }

    /// <summary>
    /// Where row y-1 reaches further than row y, this adds floor cross-section quads over the step.
    /// For example, if both rows are 3 or higher with starts 3 and 1, the left quad sits at column
    /// 1 and is shifted by -0.8 and by (3 - 1) * 3 - 3.8 = 2.2.
    /// </summary>
    void GenerateRoofOfFloorBelow(int y)
    {
        if (y >= floors)
            y = floors - 1;
        int wallAdjust = y >= 3 ? 0 : 1;
        int wallAdjustBelow = y - 1 >= 3 ? 0 : 1;
        bool changingWalls = wallAdjust != wallAdjustBelow;
        int belowXLeft = floorStarts[y] - wallAdjust;
        int xLeft = belowXLeft;
        int belowXRight = floorEnds[y] + wallAdjust;
        int xRight = belowXRight;
        // Row 0 has no row below it, so its own extents are used and no step quad is added.
        if (y > 0)
        {
            belowXLeft = floorStarts[y - 1] - wallAdjustBelow;
            belowXRight = floorEnds[y - 1] + wallAdjustBelow;
        }
        // When the wall extension changes between the two rows (at y = 3), elevation is -1.3.
        // Otherwise it is wallThick, 0.8.
        float elevation = changingWalls ? -1.3F : wallThick;
        const float gapMultiplier = 3.8F;
        if (belowXLeft < xLeft)
        {
            Vector3 lOrigin = GetFloorCenter(new Coords(belowXLeft, y)) - floorCrossSecOffset;
            if (wallAdjust > 0)
                lOrigin.x += 2.1F;
            Quad lQuad = Quads.GetQuad(QuadID.floorCrossSection, Colors.none);
            AddQuad(Quads.Shift(lQuad, -elevation, (xLeft - belowXLeft) * wallWidth - gapMultiplier), lOrigin);
        }
        if (belowXRight > xRight)
        {
            Vector3 rOrigin = GetFloorCenter(new Coords(belowXRight, y)) - floorCrossSecOffset;
            if (wallAdjust > 0)
                rOrigin.x -= 2.1F;
            Quad rQuad = Quads.GetQuad(QuadID.floorCrossSection, Colors.none);
            AddQuad(Quads.Shift(rQuad, (xRight - belowXRight) * wallWidth + gapMultiplier, elevation), rOrigin);
        }
    }

    /// <summary>
    /// Centres the grid on the origin. Column 0 is at x = -13.5 and column 9 at 13.5. With floors
    /// 9, row y sits at (y - 4) * 5.36, so a higher row index is higher in the world. The z value
    /// is 1.5.
    /// </summary>
    public static Vector3 GetWallCenter (int x, int y)
    {
        return new Vector3((x - 4.5F) * wallWidth, (y - ((floors - 1) * 0.5F)) * wallHeight, wallWidthHalf);
    }

    public static Vector3 GetWallCenter(Coords coords)
    {
        return GetWallCenter(coords.x, coords.y);
    }

    public static Vector3 GetFloorCenter(Coords coords)
    {
        // hacky
        Vector3 origin = GetWallCenter(coords);
        // Half a wall height below the wall centre, at z = 0.
        origin -= new Vector3(0, wallHeightHalf, wallWidthHalf);
        return origin;
    }

    public static Vector3 GetOffset(Coords offset)
    {
        return new Vector3(offset.x * wallWidth, offset.y * wallHeight, 0);
    }

    /// <summary>
    /// Inverse of GetWallCenter. It shifts by half the world size plus 1.4383, so each row's band
    /// starts at its floor bottom. For example, with the defaults, (0, 0) gives x = 15 / 3 = 5 and
    /// y = floor((24.13 + 1.44) / 5.36) = 4.
    /// </summary>
    public static Coords GetCoords(Vector3 position)
	{
        position += new Vector3(worldWidth * 0.5F, worldHeight * 0.5F + floorOffset + floorThick, 0);
        int x = Mathf.FloorToInt(position.x / wallWidth);
        int y = Mathf.FloorToInt(position.y / wallHeight);
		return new Coords(x, y);
	}

    public static Coords GetCoords(ushort index)
    {
        // Inverse of GetIndex. For example, 23 gives (3, 2).
        return new Coords(index % spaces, index / spaces);
    }

    public static ushort GetIndex (Coords coords)
    {
        // Row-major: (3, 2) gives 2 * 10 + 3 = 23. The cast to ushort assumes the index fits in 16
        // bits.
        return (ushort) (coords.y * Castle.spaces + coords.x);
    }

    public static int GetFloorStart(int floor)
    {
        return floorStarts[floor];
    }

    public static int GetFloorEnd(int floor)
    {
        return floorEnds[floor];
    }

    public static int GetFloorTileWidth(int floor)
    {
        // Counts columns inclusively. For example, start 2 and end 7 give 6.
        return floorEnds[floor] - floorStarts[floor] + 1;
    }

    // relates to playing area, not removed floors
	public static float GetBottomFloorBottom()
	{
		return GetFloorBottom(0);
	}

	public static float GetTopFloorBottom()
    {
		return GetFloorBottom(Game.floorsPlayable - 1);
    }

    public static float GetFloorBottom(int floor)
    {
		// The column does not change the height, so column 0 is used. The floor centre minus
		// 1.4383 gives the underside of the floor slab.
		return GetFloorCenter(new Coords(0, floor)).y - (Castle.floorOffset + Castle.floorThick);
    }

    public static float GetTopPlayableFloorTop ()
    {
        return GetFloorTop(Game.floorsPlayable - 1);
    }

    public static float GetFloorTop(int floor)
    {
        // One full wallHeight above the floor bottom, which is the bottom of the next row's band.
        return GetFloorCenter(new Coords(0, floor)).y + wallHeight - (Castle.floorOffset + Castle.floorThick);
    }

    public static float GetStoreyLeftExtreme (int floor)
    {
        // Returns 0 before RefreshFloorEnds has run or for a negative row. Only the x component is
        // used, so the row passed to GetFloorCenter does not matter.
        if (floorStarts == null || floor < 0)
            return 0;
        return GetFloorCenter(new Coords(floorStarts[floor], 0)).x - wallWidthHalf;
    }

    public static float GetStoreyRightExtreme (int floor)
    {
        if (floorEnds == null || floor < 0)
            return 0;
        return GetFloorCenter(new Coords(floorEnds[floor], 0)).x + wallWidthHalf;
    }

    public static float GetStoreyLeftExtremeOutside (int floor)
    {
        // Adds wall thickness, plus wallPartWidth for rows 0 to 2. For example, row 0 reaches 0.8
        // + 0.9 = 1.7 further out than GetStoreyLeftExtreme.
        return GetStoreyLeftExtreme(floor) - (wallThick + (floor >= 3 ? 0 : wallPartWidth));
    }

    public static float GetStoreyRightExtremeOutside (int floor)
    {
        return GetStoreyRightExtreme(floor) + (wallThick + (floor >= 3 ? 0 : wallPartWidth));
    }

    public static Pickable Pick(Vector3 touchOnPlane, bool release = false)
    {
        // The construct is chosen by GetConstruct's layer bands for the touch height.
        Construct construct = GetConstruct(touchOnPlane);
        Pickable pickable = null;
        if (construct)
        {
            pickable = construct.GetComponent<Pickable>();
            // Pick is called only if the pick lock can be taken. The Pickable is returned even
            // when the lock is refused.
            if (pickable)
                if (Control.TryTakeLock(GUILock.pick))
                    pickable.Pick(release);
        }
        return pickable;
    }

    /// <summary>
    /// Scans in row-major order. Each time the next sorted wall's origin is reached, the section
    /// number rises, and the count restarts at 0 on each row. For example, walls at x = 3 and x = 6
    /// give a row the sections 0,0,0,1,1,1,2,2,2,2. wInd carries across rows, so a wall out of
    /// row-major order stops later walls from being counted.
    /// </summary>
    public void FindFloorSections()
    {
        sectionMap = new byte[spaces, floors];
        int wInd = -1;
        for (int y = 0; y < floors; y++)
        {
            byte section = 0;
            for (int x = 0; x < spaces; x++)
            {
                if (wInd + 1 < walls.Length && walls[wInd + 1].GetOrigin() == new Coords(x, y))
                {
                    section++;
                    wInd++;
                }
                sectionMap[x, y] = section;
            }
        }
    }

    public static int GetSection (Coords coords)
    {
        // Clamps both coordinates into the grid, so neighbours probed outside it return an edge
        // tile's section.
        return castle.sectionMap[Mathf.Min(spaces - 1, Mathf.Max(0, coords.x)), Mathf.Min(floors - 1, Mathf.Max(0, coords.y))];
    }

    static void FindTileNeighbors()
    {
        // Rebuilds every slice from scratch. Each tile's NeiList records where its entries start
        // in `neis` and how many were appended for it.
        neis.Clear();
        neiLists = new NeiList[countTiles];
        for (int y = 0; y < floors; y++)
        {
            for (int x = 0; x < spaces; x++)
            {
                int indLeft = neis.Count;
                NeiList neiList = new NeiList((ushort)indLeft);
                Coords coords = new Coords(x, y);
                int section = GetSection(coords);
                if (IsInCastle(coords))
                {
                    Coords leftN = coords - new Coords(1, 0);
                    Coords rightN = coords + new Coords(1, 0);
                    if (IsInBounds(leftN))
                    {
                        // A walkable tile links only to walkable neighbours, while a non-walkable
                        // tile links to either kind. Links are made only within the same section.
                        if ((IsWalkable(leftN) || !IsWalkable(coords)))
                        {
                            if (GetSection(leftN) == section)
                                neis.Add(GetIndex(leftN));
                        }
                    }
                    if (IsInBounds(rightN))
                    {
                        if ((IsWalkable(rightN) || !IsWalkable(coords)))
                        {
                            if (GetSection(rightN) == section)
                                neis.Add(GetIndex(rightN));
                        }
                    }
                    if (IsWalkable(coords))
                    {
                        Coords lFar = coords - new Coords(2, 0);
                        Coords rFar = coords + new Coords(2, 0);
                        // A walkable tile can jump a single Gap to a walkable tile two columns
                        // away in its section. The far tile is added first, then the gap tile.
                        if (IsInBounds(lFar) && IsWalkable(lFar) && GetSection(lFar) == section && GetTile(leftN) == Tile.Gap)
                        {
                            neis.Add(GetIndex(lFar));
                            neis.Add(GetIndex(leftN));
                        }
                        if (IsInBounds(rFar) && IsWalkable(rFar) && GetSection(rFar) == section && GetTile(rightN) == Tile.Gap)
                        {
                            neis.Add(GetIndex(rFar));
                            neis.Add(GetIndex(rightN));
                        }
                    }
                }
                Tile me = GetTile(coords);
                if (me == Tile.Ladder)
                {
                    // A Ladder links to row y+1 when that row exists.
                    Coords under = coords + new Coords(0, 1);
                    if (IsInBounds(under))
                        neis.Add((GetIndex(under)));
                }
                else if (me == Tile.LadderTop)
                {
                    Coords over = coords - new Coords(0, 1);
                    // FindTiles sets LadderTop only when row y-1 exists, so this index stays
                    // inside the grid.
                    neis.Add(GetIndex(over));
                }
                else if (me == Tile.Door)
                {
                    // A Door tile must have a Door component on its first occupant, and the link
                    // goes to whatever tile that door reports as its neighbour.
                    Door myDoor = GetConstruct(coords).GetComponent<Door>();
                    neis.Add(GetIndex(myDoor.GetNeighborCoords()));
                }
                
                // The count is the number of entries appended for this tile, stored as a ushort.
                neiList.count = (ushort) (neis.Count - indLeft);
                neiLists[GetIndex(coords)] = neiList;
            }
        }
    }

    public static NeiList GetNeis(ushort tileIndex)
    {
        return neiLists[tileIndex];
    }

    /// <summary>
    /// A view over the shared `neis` list that stays valid only until the next FindTileNeighbors
    /// clears it.
    /// </summary>
    public struct NeiList : IEnumerable<ushort>
    {
        public ushort index;
        public ushort count;

        public NeiList (ushort index)
        {
            this.index = index;
            this.count = 0;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            yield return 0;
        }

        public IEnumerator<ushort> GetEnumerator()
        {
            // Yields neis[index] up to neis[index + count - 1].
            int end = index + count;
            for (int i = index; i < end; i++)
                yield return neis[i];
            yield break;
        }
    }

    public static Vector3 GetDoorTarget(Coords coords)
    {
        // Requires a Door on the first occupant of coords, and returns the floor centre of the
        // door's neighbour tile.
        return GetFloorCenter(GetConstruct(coords).GetComponent<Door>().GetNeighborCoords());
    }

    public static Vector3 ScreenToPlane(Camera camera, Vector3 screenPoint)
    {
        // Only the screen x and y are used.
        Ray ray = camera.ScreenPointToRay(new Vector3(screenPoint.x, screenPoint.y, 0));
        return RayToPlane(ray);
    }

    public static Vector3 ForwardToPlane(Transform trans)
    {
        return RayToPlane(new Ray(trans.position, trans.forward));
    }

    /// <summary>
    /// Intersects the ray with the plane z = 1.5, the z of GetWallCenter. For a ray parallel to the
    /// plane, Unity sets the distance to 0, so the ray origin is returned.
    /// </summary>
    public static Vector3 RayToPlane(Ray ray)
    {
        const float z = wallWidthHalf;
        Plane plane = new Plane(-Vector3.forward, new Vector3(0, 0, z));
        float dist = 0;
        plane.Raycast(ray, out dist);
        return ray.origin + ray.direction * dist;
    }

    void OnDrawGizmos()
    {
    }
}
