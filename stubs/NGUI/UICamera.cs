// Stand-in for NGUI 2.x's UICamera: the UI camera's statics as plain values the host sets (there is no
// touch input), and a Raycast that, with no physics engine, hits the nearest enabled collider whose
// bounds hold the screen point seen through the UI camera.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public static Vector2 lastTouchPosition = new Vector2(0f, 0f);

	/// <summary>
	/// The camera of the first UI camera in the scene, or null.
	/// </summary>
	public static Camera mainCamera
	{
		get
		{
			UICamera ui = FindObjectOfType(typeof(UICamera)) as UICamera;
			return (ui != null) ? ui.camera : null;
		}
	}

	public static bool Raycast(Vector3 inPos, out RaycastHit hit)
	{
		hit = new RaycastHit();
		Camera cam = mainCamera;
		if (cam == null) return false;
		Vector3 p = cam.ScreenToWorldPoint(inPos);
		Collider best = null;
		foreach (Collider c in FindObjectsOfType(typeof(Collider)) as Collider[])
		{
			if (!c.enabled || !c.gameObject.activeInHierarchy) continue;
			Bounds b = c.bounds;
			if (Mathf.Abs(p.x - b.center.x) > b.extents.x || Mathf.Abs(p.y - b.center.y) > b.extents.y) continue;
			if (best == null || b.center.z - b.extents.z < best.bounds.center.z - best.bounds.extents.z) best = c;
		}
		if (best == null) return false;
		hit.collider = best;
		return true;
	}
}
