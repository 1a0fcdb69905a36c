/*
 * Shows an unlock banner with the trap text. If a new tier was also reached, it replays the banner
 * once with the tier text, then hides itself.
 */
using UnityEngine;

public class TrapUnlocked : MonoBehaviour
{
	public UILabel l1;

	public UILabel l2;

	private bool newTier;

	public string trapText;

	public string tierText;

	public void Go(bool newTier)
	{
		this.l1.text = this.trapText;
		this.l2.text = this.trapText;
		this.newTier = newTier;
		base.gameObject.SetActive(false);
		base.gameObject.SetActive(true);
	}

	private void Update()
	{
		// When the clip finishes with a tier message pending, the text is swapped and the clip
		// restarted once; the second finish hides the object.
		if (Jive.IsFinished(base.animation["TrapUnlock_Enable"]))
		{
			if (this.newTier)
			{
				this.l1.text = this.tierText;
				this.l2.text = this.tierText;
				base.animation.Stop();
				base.animation.Play("TrapUnlock_Enable");
				this.newTier = false;
			}
			else
			{
				base.gameObject.SetActive(false);
			}
		}
	}
}
