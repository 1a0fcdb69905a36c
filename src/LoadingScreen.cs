using UnityEngine;
using System.Collections;

/// <summary>
/// The "LoadingScreen" scene's script. Callers set targetSceneName and then load this scene; it
/// shows for one frame and then loads the target.
/// </summary>
public class LoadingScreen : MonoBehaviour {
	public static string targetSceneName = "TitleScreen";
	
	IEnumerator Start() {
		// One frame first, so the loading art is on screen while the target scene loads.
		yield return null;
		yield return Application.LoadLevelAsync(targetSceneName);
	}
}
