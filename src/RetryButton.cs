/*
 * Handles the results-screen retry button. In the campaign it saves and restarts the scene. In
 * endless mode it switches to the retry-night look and sends the click to the paid
 * SkipRetryButton.
 */
using UnityEngine;

public class RetryButton : MonoBehaviour 
{
	public UISprite retryIcon;
	public Results results;
	public Wipe wipe;
	public GameObject retryNightGroup;
	public SkipRetryButton skipRetryButton;
	
	void OnEnable()
	{
		if (Game.endless)
		{
			retryIcon.enabled = false;
			retryNightGroup.SetActive(true);
		}
	}

	void OnClick()
	{
		if (retryIcon.enabled)
		{
			Persistent.Save();
			wipe.RestartGameScene();
		}
		else
		{
			skipRetryButton.OnClick();
		}
		Audio.Play(Audio.audioIns.forward);
	}
	
	void LateUpdate()
	{
		Vector3 s = transform.parent.localScale;
		// Forces the parent's x scale negative every frame, so it stays mirrored whatever else
		// sets its scale.
		transform.parent.localScale = new Vector3(-Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
	}
}
