/*
 * Loads the first tutorial scene by name when clicked.
 */
using UnityEngine;

public class HowToPlayButton : MonoBehaviour {
	void OnClick(){
		Application.LoadLevel("scene_tutorial1");
	
	
	}
}
