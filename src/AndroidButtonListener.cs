/*
 * Forwards the Android back key (Escape) and the menu key as an OnClick message to the first
 * active receiver in each list, so only one receiver reacts per press.
 */
using UnityEngine;

public class AndroidButtonListener : MonoBehaviour {

	public GameObject[] backReceivers;
	public GameObject[] menuReceivers;

	void Update() {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			foreach (GameObject go in backReceivers) {
				if (go && go.activeInHierarchy) {
					go.SendMessage("OnClick");
					break;
				}
			}
		}
		if (Input.GetKeyDown(KeyCode.Menu)) {
			foreach (GameObject go in menuReceivers) {
				if (go && go.activeInHierarchy) {
					go.SendMessage("OnClick");
					break;
				}
			}
		}
	}
}
