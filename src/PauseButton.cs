/*
 * Shows the pause group and plays the forward sound when clicked.
 */
using UnityEngine;

public class PauseButton : MonoBehaviour
{
	public Animation TrapShelf;

	public Animation Pause_UIRoot;

	public Animation TopRightScreamShekellGroup;

	public Animation PowerUps_Ctrl;

	public GameObject pauseGroup;

	public void OnClick()
	{
		this.pauseGroup.SetActive(true);
		Audio.Play(Audio.audioIns.forward);
	}
}
