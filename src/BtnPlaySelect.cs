/*
 * Plays the play button's selected-state animation when the button is clicked.
 */
using UnityEngine;

public class BtnPlaySelect : MonoBehaviour 
{
	public Animation BtnPlay;
	
	void OnClick () 
	{
		BtnPlay.Play("BtnPlaySelectedState");
	}
}
