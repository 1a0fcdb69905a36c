using UnityEngine;

/// <summary>
/// A background layer that follows the camera's height by a fraction: 0 stays with the castle, 1
/// moves with the camera. Shift moves the vertical reference of every layer (chapter 2 and
/// endless start their sky lower); Reset clears it when a stage starts.
/// </summary>
public class Parallax : MonoBehaviour {
	static float shift = 0;
	
	public float factor = 0.5f;
	Vector3 origin;
	
	void Start() {
		origin = transform.position;
	}
	
	void LateUpdate() {
		Vector3 pos = origin;
		pos.y += (Camera.main.transform.position.y + shift) * factor;
		transform.position = pos;
	}
	
	public static void Reset() {
		shift = 0;
	}
	
	public static void Shift(float amount) {
		shift += amount;
	}
}
