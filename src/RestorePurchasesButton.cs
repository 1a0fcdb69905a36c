using UnityEngine;

public class RestorePurchasesButton : MonoBehaviour {
	
	bool active = true;

	/// <summary>
	/// On click, asks for in-app purchases to be restored and plays the category sound.
	/// </summary>
	void OnClick() {
		 IAP.RestorePurchases();
		Audio.Play(Audio.audioIns.category);
	}
	
	void Update() {
	}
}
