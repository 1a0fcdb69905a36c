/*
 * Shows the credits object and plays the category sound when clicked.
 */
using UnityEngine;

public class CreditsButton : MonoBehaviour {

	public GameObject credits;
	
	void OnClick() {
		credits.SetActive(true);
		Audio.Play(Audio.audioIns.category);
	}
}
