/*
 * At Start, activates every object in toEnable when enabledAtStart is set; Enable(false) leaves
 * them as they are.
 */
using UnityEngine;

public class Enabler : MonoBehaviour {
	
	public GameObject[] toEnable;
	public bool enabledAtStart = true;

	void Start() {
		Enable(enabledAtStart);
	}
	
	public void Enable(bool enable) {
		if (enable) {
			foreach (GameObject t in toEnable) {
				t.SetActive(enable);
			}
		}
	}
}
