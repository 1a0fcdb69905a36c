using UnityEngine;
using System.Collections;

/// <summary>
/// One product button in the IAP store. IAP enables or disables the buttons; SecondConfirmButton
/// broadcasts "disableIapLoading" to the store when a purchase starts.
/// </summary>
public class IAPButton : MonoBehaviour {
	public string purchaseID = string.Empty;
	public SecondConfirm secondConfirm;

	void OnClick()
	{
		if (globalData.secondConfirm == "false")
		{
			Debug.Log ("IAP Button On click apply purchase" + purchaseID);
			Jive.iapLoading.SetActive(true);
			IAP.PurchaseProduct(purchaseID);
			StartCoroutine (disableIapLoading());
		}
		else
		{
			secondConfirm.ShowOn(purchaseID);
		}
		Audio.Play(Audio.audioIns.category);
	}

	/// <summary>
	/// The SDK's order answer hides the loading indicator. If it is still shown after 30 s the
	/// purchase counts as failed.
	/// </summary>
	IEnumerator disableIapLoading()
	{
		yield return new WaitForSeconds (30);
		if (Jive.iapLoading.activeInHierarchy)
		{
			IAP.TransactionFailed("no answer from the store");
		}
	}
}
