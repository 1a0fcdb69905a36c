/*
 * Spends evilness to add powerup stock, saving and replaying a purchase spinner. When evilness is
 * short, it closes the store, shows the evilness popup instantly and freezes time.
 */
using UnityEngine;

public class PowerupBuyButton : MonoBehaviour {
	public int count;								// powerup存量
	public int cost;								// 价格
	public Powerup powerup;							// powerup类型
	
	void OnClick() {
		if (globalData.Decryptionnum(Game.evilness) >=cost) {
			// Evilness is kept encrypted, so it is decrypted, reduced by cost and re-encrypted.
			Game.evilness = globalData.Encryptnum(globalData.Decryptionnum(Game.evilness)-cost);
			PowerupStocks.stocks[(int)powerup] += count;
			Persistent.Save();
			
			Audio.Play(Audio.audioIns.iapPurchased);
			
			GameObject spinner = GameObject.FindGameObjectWithTag("PowerupStoreCloseButton").
				GetComponent<PowerupStoreCloseButton>().purchasedSpinner;
			// Toggling off then on re-triggers the spinner's enable, restarting its effect on
			// repeat purchases.
			spinner.SetActive(false);
			spinner.SetActive(true);
		}
		else {
			GameObject.FindGameObjectWithTag("PowerupStoreCloseButton").GetComponent<PowerupStoreCloseButton>().OnClick();
			GameObject.FindGameObjectWithTag("PopupReferrer").GetComponent<PopupReferrer>().popup.
				ShowOn(Popup.Show.evilness, true);
			Time.timeScale = 0;
		}
	}
}
