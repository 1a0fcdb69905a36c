/*
 * A tap-triggered kicking trap with a cooldown. A tap starts the attack only once cooldownNow has
 * run out. FixedUpdate counts the cooldown down, restores colour and the tap prompt when it
 * reaches zero, and dims the overlay when the attack animation ends. Kicks land through
 * OnTriggerEnter, which BootCollider also calls, and only while kicking is set.
 */
using UnityEngine;

public class Boot : MonoBehaviour {
	
	public float cooldown;
	[HideInInspector] public float cooldownNow;
	private bool kicking;
	public float damage;
	public float speed;
	public Animation activeIdle;
	public AudioClip attackClip;
	public GameObject tapMe;
	
	
	void Start() {
		
		GetComponent<Pickable>().onTapReleaseDelegate = OnTap;
		
		Attackable a = GetComponent<Attackable>();
		a.onDie = OnDie;
		a.onHit = OnHit;
		
		tapMe = TapMe.Make(GetComponent<Construct>());
	}

	void OnTap() {
		if (cooldownNow <= 0f) {
			animation.Play("attack");
			activeIdle.Stop();
			cooldownNow = cooldown;
			Audio.Play(attackClip);
			tapMe.SetActive(false);
		}
		else {
			Audio.Play(Audio.audioIns.cantAfford);
		}
	}
	
	void FixedUpdate() {
		
		// The old value lets the recharge step run only on the tick where cooldownNow drops from
		// positive to zero or below.
		float oldCDN = cooldownNow;
		cooldownNow -= Time.deltaTime;

		AnimationState settle = animation["settle"];		
		if (Jive.IsFinished(settle))
			activeIdle.Play();
		
		// if new cool-down, recharge
		if (oldCDN > 0 && cooldownNow <= 0) {
			GetComponent<Effects>().ResetBaseColor();
			activeIdle.Play();
			tapMe.SetActive(true);
		}
		
		AnimationState ani = animation["attack"];
		if (Jive.IsFinished(ani)) {
			GetComponent<Effects>().DimOverlay();
			ani.time = 0;
			ani.enabled = false;
			tapMe.SetActive(false);
		}
		else {
			// Contacts knock enemies only between 0.46075 and 0.627 seconds into the attack
			// animation. For example, time 0.5 sets kicking and time 0.7 clears it.
			kicking = ani.time > 0.46075f && ani.time < 0.627f;
		}
	}
	
	public void OnTriggerEnter(Collider other) {
		if (kicking && other.gameObject.layer == Layers.enemy) {
			// A left-facing boot pushes along negative x, so speed 8 gives (-8,0,0).
			float sign = GetComponent<Construct>().facing == Facing.Left ? -1 : 1;
			Character c = other.GetComponent<Character>();
			c.Tumble(new Vector3(sign*speed, 0, 0), damage);
			Challenge.ReportBoot();
		}
	}
	
	void OnDie() {
		Jive.TrapOnDie(gameObject);
	}
	
	void OnHit(float damage, GameObject hitter) {
		Jive.TrapOnHit(gameObject, damage, hitter);
	}

	void OnDestroy() {
		// The tap prompt is a separate object made in Start, so it is destroyed together with the
		// boot.
		Destroy(tapMe);
	}
}
