/*
 * Opens the challenges popup on click and plays the category sound.
 */
using UnityEngine;

public class ChallengesButton : MonoBehaviour 
{
	public GameObject challengesPopup;

	void OnClick ()
	{
		challengesPopup.SetActive(true);
        Audio.Play(Audio.audioIns.category);
	}
}
