/*
 * Hides the assigned popup on click, either with the unequip sound or silently.
 */
using UnityEngine;

public class CloseOnClick : MonoBehaviour {

	public GameObject popup;
	
	public void OnClick() {
		OnClickNoAudio();
		Audio.Play(Audio.audioIns.unequip);
	}
	
	public void OnClickNoAudio() {
		popup.SetActive(false);
	}
}
