using UnityEngine;
using System;

/// <summary>
/// A piece that sits on the castle grid: a trap, wall, door, ladder, window or the scream machine.
/// Its origin is the tile it occupies; verticalPlacement picks the layer (floor, wall or ceiling)
/// it takes there, big takes floor and wall, ceilingRequired also reserves the ceiling. Traps are
/// lifted from the shelf (DragIcon) and follow the finger in Tick until released on a tile.
/// Sorted by origin, row by row, as Castle sorts its walls.
/// </summary>
public class Construct : MonoBehaviour, IComparable
{
	public enum PlacementResult {
		none, success, scream, door, window, ladder, trap, outside, gap, trapDoor,
		minion, spark, sparkLadderTop, sparkMinionMax, minionMax, boulder, goo
	};
	
	public delegate void OnPlaceDelegate();
	
	public VerticalPlacement verticalPlacement;
	public bool big;
	public bool ceilingRequired;
	public bool blocks;
	public Facing facing;
	public PrincessShield princessShield; // on the scream machine
	[HideInInspector] public SiegeLadder siegeLadder; // on a window a ladder leans against
	public OnPlaceDelegate onPlace;
	
	Coords origin;
	
	public Coords GetOrigin() {
		return origin;
	}
	
	/// <summary>
	/// Moves the piece onto the floor centre of the tile; depth is kept. Occupancy is Place's job.
	/// </summary>
	public void SetOrigin(Coords coords) {
		origin = coords;
		Vector3 pos = Castle.GetFloorCenter(coords);
		pos.z = transform.position.z;
		transform.position = pos;
	}
	
	public void OriginFromXY() {
		origin = Castle.GetCoords(transform.position);
	}
	
	public void Place() {
		Castle.Occupy(origin, this);
	}
	
	public void Remove() {
		Castle.Unoccupy(origin, this);
	}
	
	/// <summary>
	/// Middle of the band the piece fills: a tile is three bands of wallAspect height (floor, wall,
	/// ceiling) centred 1.438 below the wall centre; a big piece is centred on the whole tile.
	/// </summary>
	public Vector3 center {
		get {
			const float bandHeight = 1.787234f;
			int band = big ? 0 : verticalPlacement == VerticalPlacement.floor ? -1 : verticalPlacement == VerticalPlacement.wall ? 0 : 1;
			return Castle.GetWallCenter(origin) - new Vector3(0, 1.438326f, 1.5f) + new Vector3(0, band * bandHeight, 0);
		}
	}
	
	public int CompareTo(object other) {
		Coords o = ((Construct)other).origin;
		if (origin.y != o.y)
			return origin.y.CompareTo(o.y);
		return origin.x.CompareTo(o.x);
	}
	
	/* PLACEMENT RULES */
	
	/// <summary>
	/// Why this piece may or may not go on the tile; success when it may.
	/// </summary>
	public PlacementResult CanPlaceAt(Coords coords) {
		if (!Castle.IsInBounds(coords))
			return PlacementResult.outside;
		// Only windows sit just outside a floor's ends.
		if (!Castle.IsInCastle(coords) || !Castle.IsInPlay(coords.y))
			return Castle.IsInCastle(coords) || !Castle.GetConstruct(coords) ? PlacementResult.outside : PlacementResult.window;
		if (Castle.ScreamMachineIsAt(coords))
			return PlacementResult.scream;
		bool floor = big || verticalPlacement == VerticalPlacement.floor;
		bool wall = big || verticalPlacement == VerticalPlacement.wall;
		bool ceiling = verticalPlacement == VerticalPlacement.ceiling;
		bool trapDoor = GetComponent<TrapDoor>();
		if (floor && !Castle.CanPlaceFloor(coords, trapDoor)) {
			Construct there = Castle.GetConstruct(coords, VerticalPlacement.floor);
			if (there)
				return Occupant(there);
			Tile tile = Castle.GetTile(coords);
			if (tile == Tile.LadderTop)
				return PlacementResult.ladder;
			if (tile == Tile.Gap)
				return PlacementResult.gap;
			return PlacementResult.trapDoor; // no floor under a trap door
		}
		if (wall && !Castle.CanPlaceWall(coords)) {
			Construct there = Castle.GetConstruct(coords, VerticalPlacement.wall);
			return there ? Occupant(there) : PlacementResult.window;
		}
		// A hanging piece needs a ceiling over it; a tall one keeps the ceiling free.
		if ((ceiling || ceilingRequired) && !Castle.CanPlaceCeiling(coords, ceiling)) {
			Construct there = Castle.GetConstruct(coords, VerticalPlacement.ceiling);
			return there ? Occupant(there) : PlacementResult.gap;
		}
		if (GetComponent<Boulder>() && Boulder.BoulderAtFloor(coords.y, gameObject))
			return PlacementResult.boulder;
		return PlacementResult.success;
	}
	
	static PlacementResult Occupant(Construct there) {
		if (there.tag == "Door")
			return PlacementResult.door;
		if (there.tag == "Ladder")
			return PlacementResult.ladder;
		if (there.tag == "VacationWindow")
			return PlacementResult.window;
		if (there.GetComponent<Goo>())
			return PlacementResult.goo;
		return PlacementResult.trap;
	}
	
	/* DRAG FROM THE SHELF */
	
	public static PlacementResult placementResult;
	
	static Construct lifted = null;
	static float liftedZ;
	static PlacementOverlay overlay;
	
	/// <summary>
	/// Starts dragging a freshly made trap (DragIcon does this once the finger is over the castle).
	/// </summary>
	public static void Lift(Construct construct) {
		lifted = construct;
		liftedZ = construct.transform.position.z;
		placementResult = PlacementResult.none;
		overlay = FindObjectOfType(typeof(PlacementOverlay)) as PlacementOverlay;
	}
	
	public static bool IsLifted(GameObject gameObject) {
		return lifted && gameObject == lifted.gameObject;
	}
	
	/// <summary>
	/// Drops the trap being dragged without placing or paying for it.
	/// </summary>
	public static void CancelDrag() {
		if (lifted) {
			Destroy(lifted.gameObject);
			lifted = null;
			if (overlay)
				overlay.Enable(false);
		}
	}
	
	/// <summary>
	/// Each frame from Castle.Update: the lifted trap follows the finger, raised above it and in
	/// front of the castle (z -10), and the overlay shows whether the tile under it takes it. On
	/// release it is placed there, or refused with placementResult (and the tutorial's nag); a touch
	/// in the deadzone (back on the shelf) cancels it.
	/// </summary>
	public static void Tick() {
		if (!lifted)
			return;
		Vector3 pos = Touches.firstTouchPosition;
		Vector3 dragOffset = new Vector3(0, 1.5f, -10);
		Vector3 trapPos = Castle.ScreenToPlane(Camera.main, pos) + dragOffset;
		Coords coords = Castle.GetCoords(trapPos);
		if (pos.y < Control.deadzone) {
			CancelDrag();
			SelectedTrapIcon.Hide();
			return;
		}
		PlacementResult result = lifted.CanPlaceAt(coords);
		if (Touches.touching) {
			lifted.origin = coords;
			lifted.transform.position = trapPos;
			if (overlay) {
				overlay.Enable(Castle.IsInBounds(coords));
				overlay.canPlace = result == PlacementResult.success;
				overlay.SetCoords(lifted);
			}
			return;
		}
		Construct construct = lifted;
		lifted = null;
		if (overlay)
			overlay.Enable(false);
		placementResult = result;
		if (result == PlacementResult.success) {
			construct.SetOrigin(coords);
			Vector3 placed = construct.transform.position;
			placed.z = liftedZ;
			construct.transform.position = placed;
			construct.Place();
			if (construct.animation)
				construct.animation.Play("settle");
			DragIcon.Bought();
			Challenge.ReportTrapPlace(construct);
			if (construct.onPlace != null)
				construct.onPlace();
			TapMe.Show(construct);
		} else {
			Destroy(construct.gameObject);
			Tutorial.TrapPlaced();
		}
		SelectedTrapIcon.Hide();
	}
}
