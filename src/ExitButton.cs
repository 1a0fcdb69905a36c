/*
 * On click, calls the SDK exit routine and then quits the application.
 */
using UnityEngine;

public class ExitButton : MonoBehaviour {
	
	void OnClick() {
		BrivoRix.Unity3d.SdkU3d.exit();	
		Application.Quit();
	}
}
