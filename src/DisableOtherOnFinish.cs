/*
 * Deactivates the object in the gameObject field once this object's named animation has finished.
 */
using UnityEngine;

public class DisableOtherOnFinish : MonoBehaviour {

	public string finishAnimation;
	public GameObject gameObject;
	
	void Update() {
		if (Jive.IsFinished(animation[finishAnimation])) {
			gameObject.SetActive(false);
		}
	}
}
