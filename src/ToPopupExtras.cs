/*
 * Opens the shared popup in the configured case with empty texts and plays the click sound.
 */
using UnityEngine;

public class ToPopupExtras : MonoBehaviour {

	public PopupExtras popup;
	public PopupExtras.Show showOn;
	
	void OnClick() {
		popup.ShowOn(showOn,string.Empty,string.Empty);
		Audio.Play(Audio.audioIns.category);
	}
}
