/*
 * Chills or freezes enemies that stay inside its trigger, and moves to its idle animation after
 * settling. OnEnable forwards death and hit callbacks to Jive. Update starts idle and particle
 * emission while the trap is not lifted. OnTriggerStay applies the influence, plays the attack
 * clip and reports to Challenge.
 */
using UnityEngine;

public class AC : MonoBehaviour {
	
	public Color coldColor;
	public float speedProportion = 1f;
	public float duration = 1f;
	public float freezeChance;
	public AudioClip attackClip;
	
	void OnEnable() {
		Attackable a = GetComponent<Attackable>();
		a.onDie = OnDie;
		a.onHit = OnHit;
	}
	
	void Update() {
		if (!Construct.IsLifted(gameObject)) {
			AnimationState settle = animation["settle"];
			AnimationState idle = animation["idle"];
			// Idle must still be off, so this switch happens once after settle ends rather than on
			// every frame.
			if (!idle.enabled && Jive.IsFinished(settle)) {
				settle.enabled = false;
				animation.Play("idle");
				GetComponentInChildren<ParticleSystem>().enableEmission = true;
			}
		}
	}
	
	void OnTriggerStay(Collider other) {
		Character c = other.GetComponent<Character>();
		if (other.gameObject.layer == Layers.enemy && c &&
			!c.HasInfluence(Character.Inf.Chill) &&
			!c.HasInfluence(Character.Inf.Freeze)) {
			
			// Freeze is given a -1 duration and chill is given duration. With freezeChance 0.2,
			// about one affected enemy in five is frozen.
			if (Random.value < freezeChance) {
				c.Influence(Character.Inf.Freeze, -1f);
			}
			else {
				c.Influence(Character.Inf.Chill, duration);
			}
			Audio.Play(attackClip);
			Challenge.ReportChill();
		}
	}
	
	void OnDie() {
		Jive.TrapOnDie(gameObject);
	}
	
	void OnHit(float damage, GameObject hitter) {
		Jive.TrapOnHit(gameObject, damage, hitter);
	}
}
