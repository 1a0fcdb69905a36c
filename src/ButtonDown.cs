/*
 * Gives pressed feedback by shrinking either this object or routeTo to 80% while pressed, and
 * restoring the sizes recorded in Awake on release or when a drag leaves the button. Awake must
 * run before any press, since Rest and Hit rely on the stored natural scales.
 */
using UnityEngine;

public class ButtonDown : MonoBehaviour {
	
	const float lowScale = 0.8f;
	Vector3 scaleNatural;
	Vector3 scaleNaturalRoute;
	Vector3 scaleNaturalCollider;
	public bool scaleSelf;
	public Transform routeTo;
	
	
	bool active = true;
	
	void Awake() {
		scaleNatural = transform.localScale;
		if (routeTo) scaleNaturalRoute = routeTo.localScale;
		scaleNaturalCollider = ((BoxCollider)collider).size;
	}
	
	void OnPress (bool down) {
		if (!active) return;
		if (down) Hit();
		else Rest();
	}
	
	void OnDrag() {
		if (!active) return;		
		RaycastHit r = new RaycastHit();
		bool hit = UICamera.Raycast(UICamera.lastTouchPosition, out r);
		// Drops the pressed look as soon as the current touch no longer raycasts onto this object.
		if (!hit || r.collider.gameObject != gameObject) Rest();
	}
	
	void Rest() {
		if (routeTo) {
			routeTo.localScale = scaleNaturalRoute;
			if (scaleSelf) {
				transform.localScale = scaleNatural;
				((BoxCollider)collider).size = scaleNaturalCollider;
			}
		} else {
			transform.localScale = scaleNatural;
			((BoxCollider)collider).size = scaleNaturalCollider;
		}
	}
	
	void Hit() {
		if (routeTo) {
			routeTo.localScale = scaleNaturalRoute * lowScale;
			if (scaleSelf) {
				transform.localScale = scaleNatural * lowScale;
				BoxCollider bc = (BoxCollider)collider;
				// The collider grows by 1/0.8 in x and y to cancel the shrunken scale, so the
				// touch area keeps its world size; e.g. a 100x40 box becomes 125x50 in local
				// units.
				bc.size = new Vector3(scaleNaturalCollider.x / lowScale, scaleNaturalCollider.y / lowScale, scaleNaturalCollider.z);
			}
		} else {
			transform.localScale = scaleNatural * lowScale;
			BoxCollider bc = (BoxCollider)collider;
			bc.size = new Vector3(scaleNaturalCollider.x / lowScale, scaleNaturalCollider.y / lowScale, scaleNaturalCollider.z);
		}
	}
	
	public void SetActive(bool active) {
		this.active = active;
	}
}
