/*
 * Charges for one extra shelf space. Enabling reads the current cost into the label and switches
 * the popup to the not-enough-shekels view if the balance is short. Clicking adds the space,
 * deducts the cost, saves, and hides the upgrade button when the shelf is full.
 */
using System;
using UnityEngine;

public class TrapShelfUpgradeConfirmButton : MonoBehaviour
{
	/// <summary>
	/// Captured on enable, so a click charges the price that was shown.
	/// </summary>
	private int cost;

	public Popup popup;

	public UILabel costLab;

	public void OnClick()
	{
		TrapShelf trapShelf = Jive.trapShelf;
		this.popup.gameObject.SetActive(false);
		trapShelf.AddSpace();
		// The balance is stored encoded, so it is decoded, reduced and encoded again.
		Game.shekels = globalData.Encryptnum(globalData.Decryptionnum(Game.shekels) - this.cost);
		Persistent.Save();
		Audio.Play(Audio.audioIns.iapPurchased);
		if (!TrapShelf.canAddSpace)
		{
			(UnityEngine.Object.FindObjectOfType(typeof(TrapShelfUpgradeButton)) as TrapShelfUpgradeButton).gameObject.SetActive(false);
		}
	}

	private void OnEnable()
	{
		this.cost = TrapShelf.upgradeCost;
		this.costLab.text = string.Empty + this.cost;
		if (globalData.Decryptionnum(Game.shekels) < this.cost)
		{
			this.popup.ShowOn(Popup.Show.upgradeTrapShelfShekels, false);
		}
	}
}
