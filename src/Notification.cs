using UnityEngine;

/// <summary>
/// Marker pinned over a trap on the in-game UI when it is hit or destroyed (one per trap at a
/// time); it plays the clip named after what it reports and removes itself when that ends.
/// </summary>
public class Notification : MonoBehaviour {
	const float yOffset = 120f;
	GameObject target;
	Vector3 at;
	NotifyOf what;
	
	public static void Notify(GameObject target, NotifyOf what) {
		Notification notification = null;
		foreach (Notification n in (FindObjectsOfType(typeof(Notification)) as Notification[])) {
			if (n.target == target)
				notification = n;
		}
		if (!notification) {
			GameObject goIns = Instantiate(Protos.notification.gameObject) as GameObject;
			Transform tr = goIns.transform;
			tr.parent = Jive.ingameRoot;
			tr.localScale = Protos.notification.localScale;
			notification = goIns.GetComponent<Notification>();
			notification.target = target;
		}
		notification.what = what;
		notification.at = target.GetComponent<Construct>().center;
		notification.animation.Play(what.ToString());
		if (what == NotifyOf.trapDamaged)
			Audio.Play(Audio.audioIns.trapAttackedNotify);
	}
	
	void Update() {
		// A destroyed trap's marker stays where the trap was.
		if (target)
			at = target.GetComponent<Construct>().center;
		transform.localPosition = Jive.WorldToPanel(at) + new Vector3(0, yOffset, 0);
		if (Jive.IsFinished(animation[what.ToString()]))
			Destroy(gameObject);
	}
}
