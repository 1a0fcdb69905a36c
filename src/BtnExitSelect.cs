/*
 * On click, loads the title scene through the loading scene and hands over the current stage for
 * chapter select.
 */
using UnityEngine;

public class BtnExitSelect : MonoBehaviour {

	void OnClick () 
	{
		TitleScreen.toChapterSelectImmediate = Game.stage;
		LoadingScreen.targetSceneName = "Titlescreen";
		Application.LoadLevelAsync("LoadingScreen");
		Audio.Play(Audio.audioIns.unequip);
	}
}
