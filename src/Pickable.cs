using UnityEngine;

/// <summary>
/// Tap handle on a placed trap (Castle.Pick). A tap released on the same trap runs
/// onTapReleaseDelegate (manual traps set their own in Start); while the garbage can is open the
/// tap throws the trap away instead.
/// </summary>
public class Pickable : MonoBehaviour {
	public delegate void OnTapReleaseDelegate();
	public OnTapReleaseDelegate onTapReleaseDelegate;
	
	bool pressed;
	
	void Awake() {
		onTapReleaseDelegate = OnTapReleaseDefault;
	}
	
	public void Pick(bool release) {
		if (!release) {
			pressed = true;
			return;
		}
		if (!pressed)
			return;
		pressed = false;
		GarbageCan garbageCan = Game.game.garbageCan;
		if (garbageCan && garbageCan.open) {
			garbageCan.Trash(GetComponent<Construct>());
			return;
		}
		onTapReleaseDelegate();
	}
	
	/// <summary>
	/// A trap with no tap action of its own (and every trap once the night is over) does nothing
	/// when tapped.
	/// </summary>
	public void OnTapReleaseDefault() {
	}
}
