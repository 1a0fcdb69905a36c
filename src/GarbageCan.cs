using UnityEngine;

/// <summary>
/// The bin next to the trap shelf: a click opens it, and while it is open the next trap tapped in
/// the castle is removed and gives back one scream pickup; then it closes.
/// </summary>
public class GarbageCan : MonoBehaviour {
	public bool open;
	
	void OnClick() {
		if (open) {
			Close();
		} else {
			open = true;
			animation.Play("open");
			Audio.Play(Audio.audioIns.trashOpen);
		}
	}
	
	public void Close() {
		if (!open)
			return;
		open = false;
		animation.Play("close");
		Audio.Play(Audio.audioIns.trashClose);
	}
	
	public void Trash(Construct trap) {
		Pickup.Create(trap.center, PickupType.scream);
		trap.Remove();
		Destroy(trap.gameObject);
		Close();
	}
}
