/*
 * Freezes the game while the pause group is active. Enabling the group stops time, turns off the
 * menu camera, flips the head and sets the paused flag. Clicking exit hides the group, restores
 * time and the camera, and flips the head back. The selected-trap icon is hidden on both enable
 * and disable.
 */
using UnityEngine;

public class PauseButton_Exit : MonoBehaviour
{
	public Animation Pause_UIRoot;

	public Animation TrapShelf;

	public Animation TopRightScreamShekellGroup;

	public Animation PowerUps_Ctrl;

	public GameObject pauseGroup;

	public Transform challengeDebriefGroup;

	public Transform evilsteinHead;

	private void Start()
	{
		// Pulls the debrief group out once, at start.
		Jive.Pullout(this.challengeDebriefGroup, 50, true);
	}

	private void OnClick()
	{
		this.pauseGroup.SetActive(false);
		Time.timeScale = 1f;
		Control.control.EnableCameraForMenu(true);
		this.FlipEvilsteinHead();
		Audio.Play(Audio.audioIns.forward);
	}

	private void OnEnable()
	{
		// These steps run every time the pause group becomes active, not only when this button is
		// clicked.
		Time.timeScale = 0f;
		Control.control.EnableCameraForMenu(false);
		this.FlipEvilsteinHead();
		Game.paused = true;
		SelectedTrapIcon.Hide();
	}

	private void OnDisable()
	{
		Game.paused = false;
		SelectedTrapIcon.Hide();
	}

	/// <summary>
	/// Negating local z twice returns the head to its original depth. Disabling the group by any
	/// path other than the click leaves the head flipped.
	/// </summary>
	private void FlipEvilsteinHead()
	{
		Vector3 localPosition = this.evilsteinHead.localPosition;
		localPosition.z = -localPosition.z;
		this.evilsteinHead.localPosition = localPosition;
	}
}
