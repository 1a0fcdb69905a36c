/*
 * Drives one powerup button, whose enabled state Update recomputes each frame. Update sets it from
 * the powerup's own availability, the static group switch, the lock and the per-wave use flag, and
 * dims the sprite when disabled. A click fires the powerup when allowed, spending stock or, in
 * tutorial mode, locking the button. With no stock, a click opens the evilness store or an in-app
 * purchase, depending on the evilness balance.
 */
using UnityEngine;

public class PowerupButton : MonoBehaviour {
	const float dark = 0.5f;
	
	public Powerup powerup;
	public UILabel count;
	public UISprite smallButton;
	public GameObject intro;
	public GameObject powerupStore;
	public SecondConfirm secondConfirm;
	public static bool tutorialMode;
	public bool locked;
	public static bool activeGroup = true;
	bool active;
	public bool usedThisWave;
	public static bool usedThisNight;
	
	/// <summary>
	/// Resolved by tag on every access, so a Doomsday-tagged object must exist whenever the
	/// doomsday powerup is used.
	/// </summary>
	Doomsday doomsday {
		get {
			return GameObject.FindGameObjectWithTag("Doomsday").GetComponent<Doomsday>();
		}
	}
	MegaScream scream {
		get {
			return MegaScream.megaScream;
		}
	}
	void DeployShields() {
		// The first machine's shield is always deployed; the second only exists in some layouts
		// and is checked first.
		PrincessShield shield1 = Game.game.screamMachine.transform.Find("PrincessShield").GetComponent<PrincessShield>();
		shield1.Deploy();
		Construct machine2 = Game.game.screamMachine2;
		if (machine2) {
			PrincessShield shield2 = machine2.transform.Find("PrincessShield").GetComponent<PrincessShield>();
			shield2.Deploy();
		}
	}
	
	void OnClick() {
		int stock = PowerupStocks.stocks[(int)powerup];
		
		// Tutorial mode ignores stock and allows one use until the button is locked.
		if (active && (stock>0 || tutorialMode && !locked)) {
			switch (powerup) {
			case Powerup.doomsday:
				doomsday.Fire();
				break;
			case Powerup.shield:
				DeployShields();
				break;
			case Powerup.megaScream:
				scream.Activate();
				break;
			}
			usedThisWave = true;
			
			if (tutorialMode) {
				locked = true;
				Tutorial.tutorial.PowerupUsed();
			}
			else {
				// Outside the tutorial, each use spends one stock and saves right away.
				PowerupStocks.stocks[(int)powerup]--;
				Persistent.Save();
			}
			
			// Activating the intro object also runs its own enable logic.
			intro.SetActive(true);
			GameObject.FindGameObjectWithTag("Evilstein").GetComponent<Evilstein>().Play(Evilstein.State.button1);
			usedThisNight = true;
		}
		
		else if (!tutorialMode && stock<=0 && globalData.Decryptionnum(Game.evilness)>=5) {
			// With no stock, 5 or more evilness opens the in-game store; below 5, the purchase
			// path is taken.
			powerupStore.SetActive(true);
		}
		// 邪恶力太少，无法购买powerup
		else if (!tutorialMode && stock<=0 && globalData.Decryptionnum(Game.evilness)<5) {
			// A secondConfirm value of exactly the string "false" buys straight away; anything
			// else routes through the confirmation dialog with the same product id.
			if(globalData.secondConfirm == "false")
			{
				switch (powerup) {
				case Powerup.doomsday:
					IAP.PurchaseProduct("iappack7");
					break;
				case Powerup.megaScream:
					IAP.PurchaseProduct("iappack8");
					break;
				case Powerup.shield:
					IAP.PurchaseProduct("iappack9");
					break;
				}
				
			}
			else
			{
				switch (powerup) {
				case Powerup.doomsday:
					secondConfirm.ShowOn("iappack7");
					break;
				case Powerup.megaScream:
					secondConfirm.ShowOn("iappack8");
					break;
				case Powerup.shield:
					secondConfirm.ShowOn("iappack9");
					break;
				}
			}
		}
	}
	void OnClickNoAudio() {
		OnClick();
	}
	
	void Update() {
		int stock = PowerupStocks.stocks[(int)powerup];
		
		if (tutorialMode) {
			count.enabled = false;
			smallButton.enabled = false;
		}
		else {
			count.enabled = true;
			// Shows the stock count, or "+" when empty to hint that more can be bought.
			count.text = stock>0 ? ""+stock : "+";
			smallButton.enabled = true;
		}

		switch (powerup) {
		case Powerup.doomsday:
			active = !doomsday.active;
			break;
		case Powerup.shield:
			active = !PrincessShield.activated && Princess.princess && Game.game.everyPrincessInMachine;
			break;
		case Powerup.megaScream:
			active = !MegaScream.megaScream.active;
			break;
		}
		// The per-type availability is narrowed by the group switch, the lock and whether the
		// button was already used this wave.
		active &= activeGroup && !locked && !usedThisWave;
		
		GetComponent<UISprite>().color = active ? Color.white : new Color(dark, dark, dark);
	}
}
