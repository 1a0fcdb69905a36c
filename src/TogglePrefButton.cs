/*
 * Flips an on/off preference stored as 1 or 0 under key, applies it to the music or sound flag in
 * Audio, and swaps the button sprite to match. OnEnable writes 1 for a missing key, so both
 * settings start on.
 */
using UnityEngine;
using System;

public class TogglePrefButton : MonoBehaviour {

	public string onName, offName, key;
	public enum Type {music, sound}
	public Type type;
	
	void OnClick() {
		int toggle = PlayerPrefs.GetInt(key);
		// Any stored value other than 1, including 0, becomes 1.
		toggle = toggle == 1 ? 0 : 1;
		PlayerPrefs.SetInt(key, toggle);
		PlayerPrefs.Save();
		
		try {
			if (type == Type.music) {
				Audio.musicOn = toggle == 1 ? true : false;
				string s = Audio.musicOn ? "music_toggled_on" : "music_toggled_off";
			} else if (type == Type.sound) {
				Audio.soundOn = toggle == 1 ? true : false;
				string s = Audio.soundOn ? "audio_toggled_on" : "audio_toggled_off";
			}
		} catch (Exception) {
			Debug.Log("Exception on Kontagent @ TogglePrefButton.OnClick()");
		}
		
		Audio.Play(Audio.audioIns.category);
		Refresh();
	}
	
	void Refresh() {
		int toggle = PlayerPrefs.GetInt(key);
		GetComponent<UISprite>().spriteName = toggle == 1 ? onName : offName;
	}
	
	void OnEnable() {
		if (!PlayerPrefs.HasKey(key)) {
			PlayerPrefs.SetInt(key, 1);
		}
		Refresh();
	}
}
