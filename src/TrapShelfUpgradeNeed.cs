/*
 * Shows the current shelf upgrade cost each time this object is enabled.
 */
using UnityEngine;

public class TrapShelfUpgradeNeed : MonoBehaviour
{
	public UILabel needLab;

	private void OnEnable()
	{
		this.needLab.text = string.Empty + TrapShelf.upgradeCost;
		this.needLab.enabled = true;
	}
}
