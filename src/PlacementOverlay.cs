/*
 * Keeps a placement highlight positioned and pulsing. Callers set the garbage and canPlace flags
 * and place it with a SetCoords or SetFloor overload. Each frame, Update picks that state's colour
 * and alpha range and writes a pulsing colour to the material. Garbage takes priority over
 * canPlace.
 */
using UnityEngine;

public class PlacementOverlay : MonoBehaviour {
	public bool garbage;
	public bool canPlace;
	
	public float alphaGarbageLow;
	public float alphaGarbageHigh;
	public float alphaCanLow;
	public float alphaCanHigh;
	public float alphaCannotLow;
	public float alphaCannotHigh;
	
	public Color canColor;
	public Color cannotColor;
	public Color garbageColor;
	public float speedPulse;
	
	void OnEnable() {
		// The six alphas are entered on a 0–255 scale and divided down to 0–1 here, in place.
		alphaCanLow /= 255f;
		alphaCanHigh /= 255f;
		alphaCannotLow /= 255f;
		alphaCannotHigh /= 255f;
		alphaGarbageLow /= 255f;
		alphaGarbageHigh /= 255f;
	}
	
	void Update() {
		Color color;
		float low;
		float high;
		if (garbage) {
			color = garbageColor;
			low = alphaGarbageLow;
			high = alphaGarbageHigh;
		}
		else if (canPlace) {
			color = canColor;
			low = alphaCanLow;
			high = alphaCanHigh;
		}
		else {
			color = cannotColor;
			low = alphaCannotLow;
			high = alphaCannotHigh;
		}
		// t swings between 0 and 1 at speedPulse cycles per second, so alpha runs from low to
		// low+high; e.g. low 0.2, high 0.3 and t 0.5 give 0.35.
		float t = (Mathf.Sin(Time.time * (speedPulse * 2f * Mathf.PI)) + 1f) * 0.5f;
		color.a = low + t * high;
		renderer.material.SetColor("_Color", color);
	}
	
	public void SetCoords(Coords coords) {
		transform.localScale = new Vector3(Castle.wallWidth, Castle.wallHeight, 1);
		// Every overload subtracts this same offset from the wall centre, so the cell, construct
		// and storey overlays line up.
		transform.position = Castle.GetWallCenter(coords) - new Vector3(0, 1.438326f, 1.5f);
	}	
	
	public void SetCoords(Construct c) {
		// Big constructs take the full wall-cell overlay; smaller ones get a three-wide strip one
		// construct tall, moved by their vertical placement.
		if (c.big) {
			SetCoords(c.GetOrigin());
			return;
		}
		// floor shifts the overlay down one construct height, wall keeps it, anything else shifts
		// it up one.
		int extraVertical = c.verticalPlacement == VerticalPlacement.floor ? -1 : c.verticalPlacement == VerticalPlacement.wall ? 0 : 1;
		Coords coords = c.GetOrigin();
		float constructHeight = 1.787234f;
		transform.localScale = new Vector3(3, constructHeight, 1);
		transform.position = Castle.GetWallCenter(coords) - new Vector3(0, 1.438326f, 1.5f) + new Vector3(0, extraVertical * constructHeight, 0);
	}
	
	public void SetFloor(int floor) {
		// Spans the storey between its left and right extremes, centred on their midpoint; y and z
		// come from column 0's wall centre, and the existing y scale is kept.
		float left = Castle.GetStoreyLeftExtreme(floor);
		float right = Castle.GetStoreyRightExtreme(floor);
		Vector3 position = Castle.GetWallCenter(new Coords(0, floor)) - new Vector3(0, 1.438326f, 1.5f);
		position.x = (right + left) / 2;
		transform.position = position;
		Vector3 localScale = transform.localScale;
		localScale.x = right - left;
		transform.localScale = localScale;
	}
	
	public void Enable(bool enable) {
		renderer.enabled = enable;
	}
}
