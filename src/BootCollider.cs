/*
 * Forwards trigger contacts to its Boot and plays the hit clip on every contact.
 */
using UnityEngine;

public class BootCollider : MonoBehaviour {
	
	public Boot boot;
	public AudioClip hitClip;
	
	void OnTriggerEnter(Collider other) {
		boot.OnTriggerEnter(other);
		Audio.Play(hitClip);
	}
}
