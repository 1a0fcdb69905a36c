using UnityEngine;

/// <summary>
/// The hint button over a manual trap. Firing a cannon or a laser hides it for good this scene.
/// </summary>
public class FlipButton : MonoBehaviour {
	static FlipButton flipButton;
	
	void Awake() {
		flipButton = this;
	}
	
	public static void Hide() {
		if (flipButton)
			flipButton.gameObject.SetActive(false);
	}
}
