/*
 * Each frame, shows a marker sprite near a target widget while its condition holds: the trap shelf
 * upgrade, an upgrade of the focused trap, or a category is affordable. The offset is given in UI
 * pixels and converted to world units when the marker is placed.
 */
using UnityEngine;

public class CanAffordNotifier : MonoBehaviour {

	public enum Type {upgradeTrapShelf, upgrade, category}
	public Type type;
	public Category category;
	public UISprite sprite;
	public UIWidget onWidget;
	public Vector3 offset;
	
	void OnEnable() {
		if (Game.game.isTutorial2) Destroy(gameObject);	
		
		if (type == Type.upgradeTrapShelf) {
			// For the shelf type the target widget is found when the object is enabled; if no
			// upgrade button exists, this component removes itself.
			TrapShelfUpgradeButton up = Jive.trapShelf.GetComponentInChildren<TrapShelfUpgradeButton>();
			if (up) onWidget = up.GetComponent<UISprite>();
			else Destroy(this);
		}
	}
	
	void Update() {
		bool show = false;
		
		switch (type) {
			case Type.upgradeTrapShelf:
				// A cost equal to the decrypted balance counts as affordable, since only cost
				// greater than balance hides the marker.
				show = TrapShelf.canAddSpace && !(TrapShelf.upgradeCost > globalData.Decryptionnum(Game.shekels));
				break;
			case Type.upgrade:
				TrapType trapType = Scroller.GetFocusedIcon().type;
				show = TrapMeta.IsPurchased(trapType) && !TrapMeta.IsFullyUpgraded(trapType) 
				                                   	  && !(TrapMeta.GetUpgradeCost(trapType) > globalData.Decryptionnum(Game.shekels));
				break;
			case Type.category:
				show = Scroller.CanAfford(category);
				break;
		}

		if (show) {
			sprite.enabled = true;
			transform.position = NGUIMath.CalculateAbsoluteWidgetBounds(onWidget.transform).center + (offset * Jive.uiPixelsToUnit);
		} else {
			sprite.enabled = false;
		}
	}
}
