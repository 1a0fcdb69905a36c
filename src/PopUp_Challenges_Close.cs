/*
 * Closes the challenges popup by playing its disable clip and the close button's selected-state
 * clip, with the unequip sound.
 */
using UnityEngine;

public class PopUp_Challenges_Close : MonoBehaviour
{
	public Animation Popup_Challenges;

	public Animation BtnClosePopUp;

	private void OnClick()
	{
		this.Popup_Challenges.Play("Popup_Challenges_Disable");
		this.BtnClosePopUp.Play("BtnClosePopUp_ChallengesWindow_SelectedState");
		Audio.Play(Audio.audioIns.unequip);
	}
}
