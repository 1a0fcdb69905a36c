/*
 * Restart button for the pause menu; its restart warning is shown only in endless mode.
 */
using UnityEngine;

public class PauseRetryButton : MonoBehaviour {
	public Wipe wipe;
	public GameObject restartWarning;
	
	void OnEnable() {
		restartWarning.SetActive(Game.endless);
	}

	void OnClick() {
		wipe.CenterOn(Camera.main.transform);
		wipe.RestartGameScene(true);
		Time.timeScale = 1f;
		Audio.Play(Audio.audioIns.forward);
	}
}
