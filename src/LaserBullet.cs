/*
 * Reports to Challenge whenever the shot touches anything on the enemy layer.
 */
using UnityEngine;

public class LaserBullet : MonoBehaviour {
	
	void OnTriggerEnter(Collider other) {
		if (other.gameObject.layer == Layers.enemy) {
			Challenge.ReportLaser();
		}
	}
}
