/*
 * Button that spends 5 evilness to launch a recapture, limited to once per night. It plays intro
 * and outro animations as it is enabled and disabled. When active but the spend cannot happen, it
 * starts the product purchase directly or through a confirmation dialog.
 */
using UnityEngine;

public class RecaptureButton : MonoBehaviour {
	const int cost = 5;
	
	public Animation animation;
	bool active;
	public bool usedThisNight;
	public SecondConfirm secondConfirm;
	
	void OnEnable() {
		Show(false);
	}
	
	public void Enable(bool enable) {
		// Ignores requests that do not change state, and refuses to re-enable once used this
		// night.
		if (enable==active || (enable && usedThisNight))
			return;
		
		active = enable;
		if (enable) {
			collider.enabled = true;
			animation.Play("Recapture_Intro");
			Show(true);
		}
		else {
			collider.enabled = false;
			animation.Play("Recapture_Outro");
		}
	}
	
	void Show(bool show) {
		// Visibility follows the active field, not the show argument.
		Jive.ShowUI(transform.parent, active);
		transform.parent.GetComponentInChildren<UILabel>().enabled = active;
	}
	
	void OnClick() {
		if (active && globalData.Decryptionnum(Game.evilness)>=cost && Game.playing) {
			// Evilness is charged and the recapture counter in PlayerPrefs is bumped only when
			// FlyingMonkey.Go returns true. The button is disabled and marked used either way.
			if (FlyingMonkey.Go(true)) {
				print ("RECAPTURE GO GO GO!!!!");
				Game.evilness = globalData.Encryptnum(globalData.Decryptionnum(Game.evilness)-cost);
				Persistent.Save();
				int count = PlayerPrefs.GetInt("Game_Recapture_Count");
				count = count+1;
				PlayerPrefs.SetInt("Game_Recapture_Count",count);
			}
			Enable(false);
			usedThisNight = true;
			Audio.Play(Audio.audioIns.princessRecapture);
		}
		else if(active){
			// Reached when active but evilness is below 5 or play has stopped.
			if(globalData.secondConfirm == "false")
			{
				IAP.PurchaseProduct ("iappack5");
			}
			else
			{
				secondConfirm.ShowOn("iappack5");
			}
		}
	}
}
