/*
 * Passes a click on this object to the tutorial as a tap.
 */
using UnityEngine;

public class DialogueDismisser : MonoBehaviour {
	
	void OnClick() {
		Tutorial.Tap();
	}
}
