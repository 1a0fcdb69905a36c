/*
 * Grabs a passing character, holds it through the capture animation, then damages it and releases
 * scream pickups. OnTriggerEnter picks a target only while idle. FixedUpdate steps through attack,
 * work, release, cooldown and toIdle, each waiting on an animation or a timer. It also switches
 * its box collider off briefly every cycle.
 */
using UnityEngine;

public class IronMaiden : MonoBehaviour {
	
	enum State { settle, idle, attack, work, release, cooldown, toIdle }
	private State state;
	private Character target;
	
	public float cooldown;
	private float cooldownNow;
	
	public float damage;
	
	public int screams;
	
	public AudioClip attackClip;
	
	private float reactiveColliderTime = 1f;
	
	void Start() {
		
		Attackable a = GetComponent<Attackable>();
		a.onDie = OnDie;
		a.onHit = OnHit;
	}
	
	void OnDie() {
		// A captured target (held, in work) is released and damaged even when the trap dies mid-capture.
		if (target && state == State.work) {
			target.ExitMaiden();
			target.attackable.Hit(damage, gameObject, 0, true);
		}
		Jive.TrapOnDie(gameObject);
	}
	
	void OnHit(float damage, GameObject hitter) {
		Jive.TrapOnHit(gameObject, damage, hitter);
	}
	
	void FixedUpdate() {
		
		switch (state) {
		case State.settle:
			if (Jive.IsFinished(animation["settle"])) {
				state = State.idle;
			}
			break;
		case State.attack:
			if (Jive.IsFinished(animation["attack"])) {
				// The target is checked again once the attack animation ends. If it fails, the
				// trap returns to idle without a capture.
				if (CanAttack(target)) {
					if (target.carriedGoal) {
						target.DropCarriedGoal();
					}
					
					// The target's state is saved and it is parked in doorDelay with a huge attack
					// delay until ExitMaiden is called.
					target.previousState = target.state;
					target.state = Character.State.doorDelay;
					target.atkDelayNow = 99999;
					cooldownNow = cooldown;
					
					animation.Play("capture");
					state = State.work;
				}
				else {
					animation.Play("returnidle");
					state = State.toIdle;
					target = null;
				}
			}
			break;
		case State.work:
			if (Jive.IsFinished(animation["capture"])) {
				animation.Play("release");
				state = State.release;
				target.ExitMaiden();
				target.attackable.Hit(damage, gameObject, 0, true);
				for (int i = 0; i < screams; i++) {
					// Spawns one scream pickup per screams at the construct centre.
					Pickup.Create(GetComponent<Construct>().center, PickupType.scream);
				}
				target = null;
			}
			break;
		case State.release:
			if (Jive.IsFinished(animation["release"])) {
				animation.Play("returnidle");
				// This plays returnidle but enters cooldown. toIdle then waits for that same
				// animation after the cooldown.
				state = State.cooldown;
			}
			break;
		case State.cooldown:
			cooldownNow -= Time.deltaTime;
			if (cooldownNow <= 0) {
				state = State.toIdle;
			}
			break;
		case State.toIdle:
			if (Jive.IsFinished(animation["returnidle"])) {
				state = State.idle;
			}
			break;
		}
		
		reactiveColliderTime -= Time.deltaTime;
		// The collider goes off at 0 and back on at -0.2, and the timer then resets to 1.
		// Re-enabling it lets characters already inside raise OnTriggerEnter again.
		if (reactiveColliderTime <= 0) {
			GetComponent<BoxCollider>().enabled = false;
			if (reactiveColliderTime <= -0.2f) {
				GetComponent<BoxCollider>().enabled = true;
				reactiveColliderTime = 1;
			}
		}
	}
	
	bool CanAttack(Character targCand) {
		// Only a non-null character that is running, heading to a ladder, attacking, climbing or
		// throwing grenades can be grabbed.
		return targCand
				&& (targCand.state == Character.State.run
				 || targCand.state == Character.State.toLadder
				 || targCand.state == Character.State.attack
				 || targCand.state == Character.State.climb
				 || targCand.state == Character.State.grenade
				 || targCand.state == Character.State.grenadeEnd);
	}
	
	void OnTriggerEnter(Collider other) {
		
		Character toc = other.GetComponent<Character>();
		
		if (state == State.idle && toc && CanAttack(toc)) {
			
			if (toc.carriedGoal) {
				toc.DropCarriedGoal();
			}
			
			target = toc;
			animation.Play("attack");
			state = State.attack;
			if (Game.playing) Audio.Play(attackClip);
		}
	}
	
	void OnDestroy() {
	}
}
