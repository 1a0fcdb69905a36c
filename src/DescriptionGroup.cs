/*
 * Refreshes the detail panel every frame for the trap icon the scroller has in focus. A locked
 * trap hides the statistics, description, cost, scream icon and dressing and shows only a line
 * with an unlock count. An unlocked trap shows all of these, fills them from TrapMeta and hides
 * that line.
 */
using UnityEngine;

public class DescriptionGroup : MonoBehaviour 
{
	public UILabel statistics;
	public UILabel cost;
	public UILabel description;
	public UILabel nextUpgrade;
	public UILabel stats;
	public UISprite scream;

	public GameObject statisticsGroup;
	public GameObject dressing;
	
	public UILabel unlockMore;
	public GameObject quickUnlock;
	
	void Update()
	{
		ScrollIcon si = Scroller.GetFocusedIcon();
		
		if(TrapMeta.IsLocked(si.type))
		{
			// Hides statistics, description, upgrades (which should be greyed) etc.
			foreach (Transform t in statistics.transform)
			{
				Jive.ShowUI(t, false);
			}
			description.enabled = false;
			nextUpgrade.enabled = false;
			cost.enabled = false;
			stats.enabled = false;
			scream.enabled = false;
			statisticsGroup.SetActive(false);
			dressing.SetActive(false);
			
			// Show "Unlock more..." label
			unlockMore.enabled = true;
			quickUnlock.SetActive(false);
			
			// The number shown comes from the trap's lock tier, converted by ToTier.
			int nb = TrapMeta.ToTier(TrapMeta.GetLockTier(si.type));
			unlockMore.text = "再解锁" + nb + "个陷阱后显示";
		}
		else
		{
			// Always show statistics, description, etc.
			foreach (Transform t in statistics.transform)
			{
				Jive.ShowUI(t, true);
			}
			statistics.text = TrapMeta.GetStatistics(si.type);
			description.text = TrapMeta.GetDescription(si.type);
			nextUpgrade.text = TrapMeta.GetNextUpgrade(si.type);
			description.enabled = true;
			nextUpgrade.enabled = true;
			cost.enabled = true;
			stats.enabled = true;
			scream.enabled = true;
			statisticsGroup.SetActive(true);
			dressing.SetActive(true);
			
			// Hides "Unlock more..." etc.
			unlockMore.enabled = false;
			// Quick unlock stays hidden in both branches.
			quickUnlock.SetActive(false);
			// The cost is read from costScreams using the trap type's integer value as the index.
			cost.text = "" + TrapMeta.costScreams[(int) si.type];
		}
	}
}
