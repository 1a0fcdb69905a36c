/*
 * Shows the upgrade state of the carousel's focused trap and performs its upgrade. Update
 * recomputes the button every frame. An owned trap that can still be upgraded shows its cost at
 * full alpha; a fully upgraded trap shows a check at half alpha; an unowned trap shows 0 at half
 * alpha. OnClick either opens the shekel popup or pays, upgrades, reports the upgrade and
 * refreshes the carousel.
 */
using System;
using UnityEngine;

public class UpgradeButton : MonoBehaviour
{
	/// <summary>
	/// Set by Update, so a click acts on the state from the last frame.
	/// </summary>
	private bool active;

	public UILabel costLab;

	public UISprite shekel;

	public UISprite check;

	public Animation trapUpgrade;

	public Animation statistics;

	public Popup popup;

	private void Update()
	{
		TrapType type = Scroller.GetFocusedIcon().type;
		this.costLab.enabled = true;
		this.shekel.enabled = true;
		bool showCost = true;
		bool showCheck = false;
		float alpha = 1f;
		if (TrapMeta.IsPurchased(type))
		{
			if (TrapMeta.IsFullyUpgraded(type))
			{
				alpha = 0.5f;
				this.active = false;
				showCost = false;
				showCheck = true;
			}
			else
			{
				this.active = true;
				this.costLab.text = string.Empty + TrapMeta.GetUpgradeCost(type);
			}
		}
		else
		{
			alpha = 0.5f;
			this.active = false;
			this.costLab.text = "0";
		}
		this.costLab.enabled = showCost;
		this.shekel.enabled = showCost;
		this.check.enabled = showCheck;
		base.GetComponent<UISprite>().alpha = alpha;
		this.costLab.alpha = alpha;
		this.shekel.alpha = alpha;
		this.check.alpha = alpha;
	}

	private void OnClick()
	{
		if (this.active)
		{
			ScrollIcon focusedIcon = Scroller.GetFocusedIcon();
			TrapType type = focusedIcon.type;
			int upgradeCost = TrapMeta.GetUpgradeCost(type);
			if (upgradeCost > globalData.Decryptionnum(Game.shekels))
			{
				// The inspector popup is replaced by the one from the PopupReferrer found by tag.
				this.popup = GameObject.FindGameObjectWithTag("PopupReferrer").GetComponent<PopupReferrer>().popup;
				this.popup.ShowOn(Popup.Show.shekels, false);
			}
			else
			{
				AnimationState animationState = this.trapUpgrade["TrapUpgrade_Enable"];
				// The upgrade runs only when the banner clip has finished or is not playing, so
				// taps during the banner do nothing.
				if (Jive.IsFinished(animationState) || !animationState.enabled)
				{
					foreach (Transform child in this.trapUpgrade.transform)
					{
						// Every child of the banner needs a UILabel. The text is read before
						// TrapMeta.Upgrade changes the level.
						child.GetComponent<UILabel>().text = TrapMeta.GetGotUpgrade(type);
					}
					// The payment is decoded, subtracted and encoded again before the upgrade is
					// applied.
					Game.shekels = globalData.Encryptnum(globalData.Decryptionnum(Game.shekels) - upgradeCost);
					TrapMeta.Upgrade(type);
					Challenge.ReportTrapUpgrade();
					this.trapUpgrade.Stop();
					this.trapUpgrade.Play("TrapUpgrade_Enable");
					Audio.Play(Audio.audioIns.trapUnlocked);
					this.statistics.Play("DescriptionStatisticsBounce");
					(UnityEngine.Object.FindObjectOfType(typeof(Scroller)) as Scroller).Bounce();
					Scroller.Refresh();
				}
			}
		}
	}
}
