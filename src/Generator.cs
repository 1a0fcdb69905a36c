/*
 * Loops an idle animation and, after cyclesPerScream full loops, plays an attack animation and
 * throws out a scream pickup once screamDelay has passed. FixedUpdate starts idle after settle,
 * swaps idle for attack, returns to idle when attack ends, and counts down to the pickup. Hits can
 * shock melee attackers.
 */
using UnityEngine;

public class Generator : MonoBehaviour {
	
	public int cyclesPerScream = 1;
	
	public float screamDelay;
	private float screamDelayNow = 99999f;
	
	
	public float lateralSpeedMax;
	public float verticalSpeed;
	
	public float shockChance;
	
	public AudioClip generateClip;
	
	void Start() {
		
		Attackable a = GetComponent<Attackable>();
		a.onDie = OnDie;
		a.onHit = OnHit;
	}
	
	void FixedUpdate() {
		
		AnimationState attack = animation["attack"];
		AnimationState settle = animation["settle"];
		AnimationState idle = animation["idle"];
		
		if (!idle.enabled && !attack.enabled && !Construct.IsLifted(gameObject)) {
			if (Jive.IsFinished(settle) || !settle.enabled) {
				settle.weight = 0;
				settle.enabled = false;
				
				idle.time = 0;
				idle.weight = 1;
				idle.enabled = true;
				
				Challenge.ReportGenerator(false);
			}
		}
		
		// Counts whole idle loops played: time 2.5 with length 1 gives 2.
		int cycles = (int)(idle.time / idle.length);
		
		if (cycles >= cyclesPerScream) {
			screamDelayNow = screamDelay;
			// The attack starts at the leftover time, 0.5 in that example, so that fraction is not
			// lost.
			float remainder = idle.time % idle.length;
			
			attack.time = remainder;
			attack.weight = 1;
			attack.enabled = true;
			
			idle.time = 0;
			idle.weight = 0;
			idle.enabled = false;
		}
		
		if (Jive.IsFinished(attack)) {
			idle.time = 0;
			idle.weight = 1;
			idle.enabled = true;
			
			attack.time = 0;
			attack.weight = 0;
			attack.enabled = false;
		}
		
		screamDelayNow -= Time.deltaTime;
		if (screamDelayNow <= 0) {
			// The timer is parked at a high value again, so each reset yields only one pickup.
			screamDelayNow = 99999f;
			Transform pickup = Pickup.Create(transform.position, PickupType.scream);
			pickup.rigidbody.velocity = new Vector3(Random.Range(-lateralSpeedMax, lateralSpeedMax), verticalSpeed, 0);
			Audio.Play(generateClip);
		}
	}
	
	void OnDie() {
		Challenge.ReportGenerator(true);
		Jive.TrapOnDie(gameObject);
	}
	
	void OnHit(float damage, GameObject hitter) {
		Jive.TrapOnHit(gameObject, damage, hitter);
		Character c = hitter.GetComponent<Character>();
		// Only melee hitters can be shocked, with probability shockChance.
		if (c && !c.isRanged && Random.value < shockChance) {
			c.Influence(Character.Inf.Shock, -1f);
		}
	}
}
