using UnityEngine;

public class ResetDataButton : MonoBehaviour {
	
	/// <summary>
	/// On click, resets the saved data through Persistent and plays the category sound.
	/// </summary>
	void OnClick() {
		Persistent.ResetData();
		Audio.Play(Audio.audioIns.category);
	}
}
