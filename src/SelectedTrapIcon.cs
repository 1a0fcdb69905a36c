/*
 * Singleton highlight that follows the selected trap icon. The static methods work through the
 * last enabled instance, so one must have been enabled before they are called.
 */
using UnityEngine;

public class SelectedTrapIcon : MonoBehaviour {
	static SelectedTrapIcon sti;
	Collider icon;
	
	void OnEnable() {
		sti = this;
	}
	
	void Update() {
		if (icon) {
			// Sits at the bottom centre of the icon's collider bounds.
			transform.position = icon.bounds.center - new Vector3(0f, icon.bounds.extents.y, 0f);
		}
	}
	
	public static bool IsSelected(DragIcon icon) {
		return sti.icon && icon == sti.icon.GetComponent<DragIcon>();
	}
	
	public static void Show(DragIcon icon) {
		sti.GetComponent<UISprite>().enabled = true;
		sti.icon = icon.collider;
	}
	
	public static void Hide() {
		sti.GetComponent<UISprite>().enabled = false;
		sti.icon = null;
	}
	
	public static bool AnySelected() {
		return sti.icon;
	}
}
