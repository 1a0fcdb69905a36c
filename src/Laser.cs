/*
 * A tap-fired laser holding up to three shots that recharge one at a time. OnTap spends a shot,
 * spawns a projectile at the muzzle and plays the attack. FixedUpdate refills a shot every
 * timePerShot while below the maximum. Update drives the idle animation, one light per shot and a
 * bar showing total charge.
 */
using UnityEngine;

public class Laser : MonoBehaviour {
	
	public Transform muzzle;
	public Transform[] lights;
	public Transform bar;
	private float timeToNextShot;
	public float timePerShot = 1;
	private const int shotsMax = 3;
	private int shots = shotsMax;
	
	public AudioClip attackClip;
	
	public Animation activeIdle;
	
	public GameObject tapMe;

	void OnTap() {
		if (shots > 0) {
			--shots;
			Transform t = TrapMeta.Instantiate(TrapMeta.ProjType.Laser).transform;
			t.position = muzzle.position;
			t.rotation = muzzle.rotation;
			
			// With a negative x scale, the shot is rotated 180 degrees about z so it faces the
			// other way.
			if (Mathf.Sign(transform.localScale.x) == -1)
                t.Rotate(0f, 0f, 180f);
				
			Projectile proj = t.GetComponent<Projectile>();
			proj.firer = gameObject;
			
			AnimationState ani = animation["attack"];
			ani.enabled = true;
			ani.time = 0f;
			ani.weight = 1;
			activeIdle.Stop();
			timeToNextShot = timePerShot;
			
			tapMe.SetActive(false);
			
			FlipButton.Hide();
			
			if (shots == 0) {
				GetComponent<Effects>().DimOverlay();
			}
			
			Audio.Play(attackClip);
		}
		else {
			Audio.Play(Audio.audioIns.cantAfford);
		}
	}
	
	void Start() {
		
		GetComponent<Pickable>().onTapReleaseDelegate = OnTap;
		
		timeToNextShot = timePerShot;
		
		Attackable a = GetComponent<Attackable>();
		a.onDie = OnDie;
		a.onHit = OnHit;
		
		tapMe = TapMe.Make(GetComponent<Construct>());
	}
	
	void FixedUpdate() {
		timeToNextShot -= Time.deltaTime;
		if (shots < shotsMax) {
			if (timeToNextShot <= 0) {
				if (shots == 0) {
					GetComponent<Effects>().ResetBaseColor();
					tapMe.SetActive(true);
				}
				shots++;
				// Carries the overshoot into the next wait so the timing does not drift. For
				// example, -0.02 leaves timePerShot minus 0.02.
				timeToNextShot = timePerShot + timeToNextShot;
			}
		}
		else {
			// At full charge, the timer is held at timePerShot.
			timeToNextShot = timePerShot;
		}
	}
	
	void Update() {
		
		AnimationState settle = animation["settle"];
		AnimationState attack = animation["attack"];
		if (Jive.IsFinished(settle) || Jive.IsFinished(attack)) {
			if (shots > 0)
				activeIdle.Play();
		}
		
		for (int i = 0; i < shots; i++) {
			lights[i].localScale = new Vector3(1,1,1);
		}
		// Lights for shots held keep normal scale, and the rest are flipped, so lights needs at
		// least shotsMax entries.
		for (int i = shots; i < lights.Length; i++) {
			lights[i].localScale = new Vector3(1,-1,1);
		}
		
		// Shows the fraction of full charge. With 1 shot, timePerShot 1 and half the next shot
		// charged, (1 - 0.5 + 1) / 3 = 0.5.
		bar.localScale = new Vector3((timePerShot - timeToNextShot + shots * timePerShot)
			/ (shotsMax * timePerShot), 1, 1);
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
