/*
 * Swaps the popup for the IAP panel, snapping the IAP enable animation to its end and playing a
 * sound.
 */
using UnityEngine;

public class PopupToShopButton : MonoBehaviour 
{
	public GameObject  popup;
	public GameObject iap;
	
	void OnClick()
	{	
		popup.SetActive(false);
		iap.SetActive(true);
		
		Jive.PlayAnimationEnd(iap.animation, "IAP_Enable");
		Audio.Play(Audio.audioIns.category);
	}
}
