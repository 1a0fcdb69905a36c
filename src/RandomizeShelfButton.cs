/*
 * Randomizes the shelf and refreshes the carousel on click.
 */
using UnityEngine;

public class RandomizeShelfButton : MonoBehaviour
{
	public TrapShelf trapShelf;

	private void OnEnable()
	{
		// Hides itself on enable unless the shelf has grown past its initial size, more traps are
		// owned than fit, and no tutorial is running.
		if (TrapShelf.spaces <= TrapShelf.spacesInitial || TrapMeta.countPurchased <= TrapShelf.spaces || Game.game.isTutorial || Game.game.isTutorial2)
		{
			base.gameObject.SetActive(false);
		}
	}

	private void OnClick()
	{
		this.trapShelf.Randomize();
		Scroller.Refresh();
	}
}
