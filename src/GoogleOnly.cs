/*
 * Destroys its object immediately on the first Update while destroyOnSignIn is set, and otherwise
 * does nothing.
 */
using UnityEngine;

public class GoogleOnly : MonoBehaviour {

	public bool destroyOnSignIn, keepOnIOS;

	private void OnClick() {
		
	}
	
	private void Update() {
        if (destroyOnSignIn) {
            DestroyImmediate(gameObject);
        }
	}

	private void Awake() {
	}
}
