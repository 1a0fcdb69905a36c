using UnityEngine;

/// <summary>
/// The game scene's camera and touch control, on the GameObject named "Control". The camera
/// glides up and down to the focused floor, and a vertical swipe scrolls it (it settles on the
/// nearest floor when the finger lifts). A tap on the castle picks the construct under it. Both
/// need cameraAndPickingEnabled (on while a night is played) and no menu holding the camera.
///
/// The GUI lock keeps one touch from doing two things: a dialogue, an in-game UI button or a pick
/// takes it, and nothing else can until it is cleared. Pick and UI locks end with the touch; a
/// dialogue's lock stays until ClearLock.
/// </summary>
public class Control : MonoBehaviour {
	public static Control control;
	
	/// <summary>
	/// Screen y (pixels) of the trap shelf's top edge: a drop below it goes back on the shelf.
	/// </summary>
	public static float deadzone = 0;
	public float deadzoneFraction = 0.2f;
	
	static bool locked = false;
	static GUILock lockHolder;
	
	public bool cameraAndPickingEnabled = false;
	bool menuAllowsCamera = true;
	
	/// <summary>
	/// How far the camera may go below the bottom floor's centre and above the top playable
	/// floor's centre (DeviceZoomSetter widens them on pads).
	/// </summary>
	public float boundLowOffset = DeviceZoomSetter.boundLowOffsetDefault;
	public float boundHighOffset = 2f;
	public float glideRate = 6f;
	public float dragThreshold = 12f;
	
	int focus = 1;
	bool unbounded = false;
	
	Vector3 touchStart;
	float cameraStartY;
	bool dragging = false;
	bool touchIgnored = false;
	
	void Awake() {
		control = this;
		deadzone = Screen.height * deadzoneFraction;
	}
	
	public static bool TryTakeLock(GUILock guiLock) {
		if (locked && lockHolder != guiLock)
			return false;
		locked = true;
		lockHolder = guiLock;
		return true;
	}
	
	public static void ClearLock() {
		locked = false;
	}
	
	/// <summary>
	/// Glides to the floor. Unbounded lets the camera go past the playable floors (the shop and
	/// the results look at the roof above them); otherwise it stays within the bounds.
	/// </summary>
	public void Focus(int floor, bool unbounded) {
		focus = floor;
		this.unbounded = unbounded;
	}
	
	public void FocusImmediate(int floor) {
		Focus(floor, true);
		Transform cam = Camera.main.transform;
		Vector3 pos = cam.position;
		pos.y = FloorY(floor);
		cam.position = pos;
	}
	
	public int GetFocus() {
		return focus;
	}
	
	/// <summary>
	/// A menu over the game (the pause group) holds the camera still while it is open.
	/// </summary>
	public void EnableCameraForMenu(bool enable) {
		menuAllowsCamera = enable;
	}
	
	void LateUpdate() {
		Transform cam = Camera.main.transform;
		if (cameraAndPickingEnabled && menuAllowsCamera)
			HandleTouch(cam);
		
		if (!dragging) {
			float target = FloorY(focus);
			if (!unbounded)
				target = Mathf.Clamp(target, LowBound(), Mathf.Max(LowBound(), HighBound()));
			Vector3 pos = cam.position;
			pos.y = Mathf.Lerp(pos.y, target, Mathf.Min(1, glideRate * Time.deltaTime));
			cam.position = pos;
		}
	}
	
	void HandleTouch(Transform cam) {
		Vector3 touch = Touches.firstTouchPosition;
		if (Touches.touching && !Touches.touchingOld) {
			touchStart = touch;
			cameraStartY = cam.position.y;
			dragging = false;
			// A touch that starts on the shelf, or while a dialogue or button holds the lock, is theirs.
			touchIgnored = touch.y < deadzone || (locked && lockHolder != GUILock.pick);
			if (!touchIgnored)
				Castle.Pick(Castle.ScreenToPlane(Camera.main, touch));
		} else if (Touches.touching && !touchIgnored) {
			if (!dragging && Mathf.Abs(touch.y - touchStart.y) > dragThreshold)
				dragging = true;
			if (dragging) {
				float worldPerPixel = 2 * Camera.main.orthographicSize / Screen.height;
				Vector3 pos = cam.position;
				pos.y = Mathf.Clamp(cameraStartY - (touch.y - touchStart.y) * worldPerPixel, LowBound(), Mathf.Max(LowBound(), HighBound()));
				cam.position = pos;
			}
		} else if (!Touches.touching && Touches.touchingOld) {
			if (dragging) {
				focus = NearestFloor(cam.position.y);
				unbounded = false;
			} else if (!touchIgnored) {
				Castle.Pick(Castle.ScreenToPlane(Camera.main, touch), true);
			}
			dragging = false;
			if (locked && lockHolder != GUILock.dialogue)
				ClearLock();
		}
	}
	
	static float FloorY(int floor) {
		return Castle.GetWallCenter(0, floor).y;
	}
	
	static int LowestPlayable() {
		return Game.down ? Castle.floors - Game.floorsPlayable : 0;
	}
	
	static int HighestPlayable() {
		return Game.down ? Castle.floors - 1 : Game.floorsPlayable - 1;
	}
	
	float LowBound() {
		return FloorY(LowestPlayable()) + boundLowOffset;
	}
	
	float HighBound() {
		return FloorY(HighestPlayable()) + boundHighOffset;
	}
	
	static int NearestFloor(float y) {
		int best = LowestPlayable();
		for (int floor = LowestPlayable(); floor <= HighestPlayable(); floor++) {
			if (Mathf.Abs(FloorY(floor) - y) < Mathf.Abs(FloorY(best) - y))
				best = floor;
		}
		return best;
	}
}
