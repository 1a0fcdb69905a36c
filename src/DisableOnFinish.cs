/*
 * Deactivates its own object once the named animation clip has finished.
 */
using UnityEngine;

public class DisableOnFinish : MonoBehaviour {
	
	public string finishAnimation;
	
	void Update() {
		if (Jive.IsFinished(animation[finishAnimation])) {
			gameObject.SetActive(false);
		}
	}
}
