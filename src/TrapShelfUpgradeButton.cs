/*
 * Buys more shelf space. The first expansion goes straight through the confirm button and reveals
 * the randomize button, while later ones open the upgrade popup. The button hides itself once no
 * space can be added.
 */
using UnityEngine;

public class TrapShelfUpgradeButton : MonoBehaviour
{
	public Popup popup;

	public TrapShelfUpgradeConfirmButton confirmButton;

	public GameObject randomizeShelfButton;

	private void OnClick()
	{
		if (TrapShelf.spaces == TrapShelf.spacesInitial)
		{
			this.confirmButton.OnClick();
			if (this.randomizeShelfButton != null)
			{
				this.randomizeShelfButton.SetActive(true);
			}
		}
		else
		{
			this.popup.ShowOn(Popup.Show.upgradeTrapShelf, false);
		}
	}

	private void Update()
	{
		if (!TrapShelf.canAddSpace)
		{
			base.gameObject.SetActive(false);
		}
	}
}
