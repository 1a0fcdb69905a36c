/*
 * Plays the upgrade/unlock button's selected-state animation when the button is clicked.
 */
using UnityEngine;

public class BtnUpgradeUnlockSelect : MonoBehaviour 
{
	public Animation BtnUpgradeUnlock;
	
	void OnClick () 
	{
		BtnUpgradeUnlock.Play("UpgradeUnlockButtonSelectedState");
	}
}
