/*
 * Plays the purchase group's disable clip on click. When time is frozen, it also restores normal
 * time and hides the group at once.
 */
using UnityEngine;

public class IAP_Btn_Exit : MonoBehaviour
{
	public Animation InAppPurchasesGroup;

	public WatchAdsButton watchAdsTrapButton;

	private void OnClick()
	{
		this.InAppPurchasesGroup.Play("IAP_Disable");
		if (Time.timeScale == 0f)
		{
			Time.timeScale = 1f;
			this.InAppPurchasesGroup.gameObject.SetActive(false);
		}
	}
}
