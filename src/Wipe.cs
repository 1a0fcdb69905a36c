using UnityEngine;

/// <summary>
/// Full-screen scene transition. WipeTo covers the screen and then loads a scene; the new scene
/// calls WipeIn once it is ready, which uncovers it again; Block covers it at once (the tutorial
/// stays covered until its castle is loaded). The cover is the panel child sliding across the
/// view: cover 0 is off screen to the left, 1 is over the whole view.
/// </summary>
public class Wipe : MonoBehaviour {
	enum State {clear, wipingOut, covered, wipingIn}
	
	public Transform panel;
	public float width = 40;
	public float duration = 0.5f;
	
	State state = State.clear;
	float cover = 0;
	string targetScene;
	bool ignoreTimeScale = false;
	float lastRealTime;
	
	public void WipeTo(string scene) {
		targetScene = scene;
		state = State.wipingOut;
		lastRealTime = Time.realtimeSinceStartup;
	}
	
	/// <summary>
	/// Reloads the game scene: a retry, a skipped stage, or the next stage after a tutorial. The
	/// pause menu's retry comes while time is stopped, so that wipe runs on real time.
	/// </summary>
	public void RestartGameScene(bool ignoreTimeScale = false) {
		this.ignoreTimeScale = ignoreTimeScale;
		WipeTo("Game");
	}
	
	public void WipeIn() {
		cover = 1;
		state = State.wipingIn;
		lastRealTime = Time.realtimeSinceStartup;
		Refresh();
	}
	
	public void Block() {
		cover = 1;
		state = State.covered;
		Refresh();
	}
	
	/// <summary>
	/// Moves the wipe in front of the target (the camera, which may have scrolled off its start).
	/// </summary>
	public void CenterOn(Transform target) {
		Vector3 pos = transform.position;
		pos.x = target.position.x;
		pos.y = target.position.y;
		transform.position = pos;
	}
	
	void Update() {
		float now = Time.realtimeSinceStartup;
		float dt = ignoreTimeScale ? now - lastRealTime : Time.deltaTime;
		lastRealTime = now;
		
		if (state == State.wipingOut) {
			cover = Mathf.Min(1, cover + dt / duration);
			if (cover == 1) {
				state = State.covered;
				Application.LoadLevel(targetScene);
			}
		} else if (state == State.wipingIn) {
			cover = Mathf.Max(0, cover - dt / duration);
			if (cover == 0)
				state = State.clear;
		}
		Refresh();
	}
	
	void Refresh() {
		if (panel) {
			Vector3 pos = panel.localPosition;
			pos.x = (cover - 1) * width;
			panel.localPosition = pos;
		}
	}
}
