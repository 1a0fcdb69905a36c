/*
 * Floating "tap me" marker tied to a construct. It follows the construct's wall position in panel
 * space with a bobbing sprite. It deactivates itself after time seconds, or as soon as the
 * construct is gone. Make clones the prototype under the in-game root; Show activates a trap's own
 * marker.
 */
using UnityEngine;

public class TapMe : MonoBehaviour {
	public Transform sprite;
	public float time = 1f;
	
	Construct construct;
	float timeNow;
	
	public float yOffset;
	public float speedPulse;
	public float highOffset;
	
	void OnEnable() {
		// Resetting here lets a reused marker run its full duration again.
		timeNow = 0;
	}
	
	void LateUpdate() {
		timeNow += Time.deltaTime;
		if (timeNow>time || !construct) {
			gameObject.SetActive(false);
			return;
		}
		
		transform.localPosition = Jive.WorldToPanel(
			Castle.GetWallCenter(construct.GetOrigin()) + new Vector3(0f, yOffset, 0f));
		// The sprite bobs between 0 and highOffset on top of the tracked position.
		sprite.localPosition = new Vector3(0f, Jive.Pulse(speedPulse, 0f, highOffset));
	}
	
	public static GameObject Make(Construct c) {
		GameObject copy = Instantiate(Protos.tapMe.gameObject) as GameObject;
		copy.name = "TapMe";
		TapMe tapMe = copy.GetComponent<TapMe>();
		tapMe.construct = c;
		tapMe.transform.parent = Jive.ingameRoot;
		// Reparenting can change the effective scale, so the prototype's local scale is reapplied
		// afterwards.
		tapMe.transform.localScale = Protos.tapMe.localScale;
		return copy;
	}
	
	public static void Show(Construct cons) {
		// The first matching component decides. Boot and Stomper markers appear only when their
		// cooldown has run out, while the others appear at once.
		Boot boot = cons.GetComponent<Boot>();
		if (boot) {
			if (boot.cooldownNow<=0f) {
				boot.tapMe.SetActive(true);
			}
			return;
		}
		Cannon cannon = cons.GetComponent<Cannon>();
		if (cannon) {
			cannon.tapMe.SetActive(true);
			return;
		}
		Laser laser = cons.GetComponent<Laser>();
		if (laser) {
			laser.tapMe.SetActive(true);
			return;
		}
		SlotMachine slotMachine = cons.GetComponent<SlotMachine>();
		if (slotMachine) {
			slotMachine.tapMe.SetActive(true);
			return;
		}
		Stomper stomper = cons.GetComponent<Stomper>();
		if (stomper) {
			if (stomper.cooldownNow<=0f) {
				stomper.tapMe.SetActive(true);
			}
			return;	
		}
	}
}
