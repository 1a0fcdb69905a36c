/*
 * On load, moves b1 and b2 to this object's height, keeping their x and z, then removes itself at
 * once.
 */
using UnityEngine;

public class NewsButton : MonoBehaviour {

	public Transform b1, b2;

	void Awake() {
		float y = transform.position.y;
		
		Vector3 b1Pos = b1.transform.position;
		b1Pos.y = y;
		b1.transform.position = b1Pos;
		
		Vector3 b2Pos = b2.transform.position;
		b2Pos.y = y;
		b2.transform.position = b2Pos;
	
		DestroyImmediate(gameObject);
	}
}
