/*
 * Confirms a purchase: it restores the store panel, turns on the loading indicators, then requests
 * the stored purchaseID.
 */
using UnityEngine;

public class SecondConfirmButton : MonoBehaviour 
{
	public string purchaseID;
	public GameObject iap;
	public packageButton button;
	
	void OnClick()
	{
		Debug.Log("SecondConfirm IAP Button On click apply purchase" + purchaseID);
		
		// Both iap and button are optional, and each is skipped when unassigned.
		if(iap != null)
		{
			iap.SetActive(true);
			iap.BroadcastMessage("disableIapLoading");
		}
		
		Jive.iapLoading.SetActive(true);
		
		if(button != null)
		{
			button.iapLoading.SetActive(true);
			button.gameObject.SendMessage("disableIapLoading");
		}
		
		IAP.PurchaseProduct(purchaseID);

	    Audio.Play(Audio.audioIns.category);
	}
}
