/*
 * When hit, the door plays a jostle animation and a rattle sound. On death it becomes a spinning
 * physics body flung up and sideways with dust and wood particles, and it destroys itself once it
 * falls below y -40. The static destroyed flag is reset on enable and set on death.
 */
using UnityEngine;

public class FrontDoor : MonoBehaviour {

	public Transform sprite;
	public ParticleSystem dust, wood;
	public float speed = 1, angularSpeed = 1, yProp = 1;
	bool airborne;
	public static bool destroyed;
	
	public AudioClip doorRattle;
	
	void OnEnable() {
		Attackable a = GetComponent<Attackable>();
		a.onHit = OnHit;
		a.onDie = OnDie;
		destroyed = false;
	}
	
	void Update () {
		if (airborne) {
			sprite.Rotate(0, 0, Time.deltaTime * angularSpeed);
			if (transform.position.y < -40) Destroy(gameObject);
		}
	}
	
	void OnHit(float damage, GameObject hitter) {
		if (doorRattle) Audio.Play(doorRattle);
		transform.GetChild(0).animation.Play("frontDoorJostle");
	}
	
	void OnDie() {
		// Shifts the door 5 units along negative z before it flies.
		transform.position -= new Vector3(0, 0, 5);
		
		rigidbody.isKinematic = false;
		rigidbody.useGravity = true;
		rigidbody.velocity = new Vector3(speed, speed * yProp, 0);
		rigidbody.angularVelocity = new Vector3(0, 0, angularSpeed);
		
		dust.enableEmission = true;
		dust.Play();
		
		wood.enableEmission = true;
		wood.Play();
		// Unparenting the wood particles keeps them alive after the door object is destroyed.
		wood.transform.parent = null;
		
		airborne = true;
		destroyed = true;
		Audio.Play(Audio.audioIns.doorExplode);
	}
}
