/*
 * At start, writes the app version from global data into this label.
 */
using UnityEngine;

public class GameVersion : MonoBehaviour {

	void Start () {
		GetComponent<UILabel>().text = "ver " + globalData.app_ver;
	}
}
