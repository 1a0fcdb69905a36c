/*
 * Counts clearTime down each physics step and, once it drops below zero, removes the goo's
 * Construct from the castle and destroys the object.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Hero/Goo")]
public class Goo : MonoBehaviour {
	public float clearTime;
		
	private void FixedUpdate() {
		clearTime -= Time.deltaTime;
		if (clearTime < 0) {
			GetComponent<Construct>().Remove();
			Destroy(gameObject);
		}
	}
}
