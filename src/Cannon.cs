/*
 * A tap-fired cannon run as a state machine. Settle and reload lead to idle, and a tap in idle or
 * settle moves to fire. In fire, a ball spawns once shootDelay has elapsed, sometimes as a
 * fireball. The cannon stays in fire until the attack animation ends, then runs the cooldown timer
 * and reloads. Start hooks up the tap, death and hit callbacks and makes the tap prompt.
 */
using UnityEngine;

public class Cannon : MonoBehaviour {
	
	enum State { settle, reload, idle, fire, cooldown }
	
	public Transform muzzle;
	public float cooldown;
	public float shootDelay = 1;
	private float delay;
	public float fireChance;
	private State state;
	public Animation activeIdle;
	public AudioClip attackClip;
	
	public GameObject tapMe;
	
	void OnTap() {
		if (state == State.idle || state == State.settle) {
			animation.Play("attack");
			activeIdle.Stop();
			delay = shootDelay;
			state = State.fire;
			tapMe.SetActive(false);
			FlipButton.Hide();
			Audio.Play(Audio.audioIns.fire);
		}
		else {
			Audio.Play(Audio.audioIns.cantAfford);
		}
	}
	
	void Start() {
		
		GetComponent<Pickable>().onTapReleaseDelegate = OnTap;
		
		Attackable a = GetComponent<Attackable>();
		a.onDie = OnDie;
		a.onHit = OnHit;
		
		tapMe = TapMe.Make(GetComponent<Construct>());
	}
	
	void FixedUpdate() {
		switch (state) {
		case State.settle:
			if (Jive.IsFinished(animation["settle"])) {
				activeIdle.Play();
				state = State.idle;
			}
			break;
		
		case State.reload:
			if (Jive.IsFinished(animation["reload"])) {
				GetComponent<Effects>().ResetBaseColor();
				activeIdle.Play();
				state = State.idle;
				tapMe.SetActive(true);
			}
			break;
		
		case State.idle:
			break;
			
			
		case State.fire:
			delay -= Time.deltaTime;
			if (delay <= 0) {
				// A huge value keeps the shot from repeating while the else branch waits for the
				// attack animation to finish.
				delay = 9999999;
				Transform t = TrapMeta.Instantiate(TrapMeta.ProjType.Ball).transform;
				t.position = muzzle.position;
				// With a positive x scale, the ball is rotated 180 degrees about z so it fires the
				// other way.
				if (Mathf.Sign(transform.localScale.x) == 1)
                    t.Rotate(0f, 0f, 180f);

				Projectile proj = t.GetComponent<Projectile>();
				if (Random.value < fireChance) {
					proj.influence = Character.Inf.Fire;
					// A fire shot swaps the child visual from Ball to Fireball, so the prefab must
					// contain both.
					t.Find("Ball").gameObject.SetActive(false);
					t.Find("Fireball").gameObject.SetActive(true);
				}
				
				Audio.Play(attackClip);
			}
			else {
				if (Jive.IsFinished(animation["attack"])) {
					GetComponent<Effects>().DimOverlay();
					delay = cooldown;
					state = State.cooldown;
				}
			}
			break;
			
		case State.cooldown:
			delay -= Time.deltaTime;
			if (delay <= 0) {
				animation.Play("reload");
				state = State.reload;
			}
			break;
		}
	}
	
	void OnDie() {
		Jive.TrapOnDie(gameObject);
	}
	
	void OnHit(float damage, GameObject hitter) {
		Jive.TrapOnHit(gameObject, damage, hitter);
	}
	
	void OnDestroy() {
		Destroy(tapMe);
	}
}
