/*
 * A decoy that a character carries off and that explodes when dropped, when its countdown runs
 * out, or when carried out of the castle. Awake hooks placement and records the natural scale and
 * countdown. Grab parents the decoy to its carrier and removes its Construct. FixedUpdate then
 * moves the Goal coordinates along with the carrier and counts down. Detonate runs once: it spawns
 * the explosion, notifies the carrier and the Goal, and destroys the object.
 */
using UnityEngine;

public class DecoyPrincess : MonoBehaviour {
	
	Vector3 scaleNatural;
	
	private bool grabbed;
	public bool pause; //for cutscene
	public float countdown;
	private float countdownStart;
	public float numberDownTime = 1;
	public Transform skull;
	public Transform[] numbers;
	public float range;
	public float damage;
	public float fireChance;
	
	public AudioClip explodeClip;
	
	void Awake() {
		GetComponent<Construct>().onPlace = OnPlace;
		
		scaleNatural = transform.localScale;
		countdownStart = countdown;
	}
	
	public void Grab(Character grabberChar) {
		Transform grabber = grabberChar.transform;
		transform.position = grabber.position + Vector3.up * grabberChar.carryOffset;
		transform.parent = grabber;
		
		grabbed = true;
		
		animation.Play("carry");
		
		Vector3 parentScale = grabber.localScale;
		// Dividing by the parent's absolute scale keeps the world size. A carrier scaled (-2,2)
		// gives half the natural scale, and the parent's sign still flips it.
		transform.localScale = new Vector3(
			scaleNatural.x / Mathf.Abs(parentScale.x),
			scaleNatural.y / Mathf.Abs(parentScale.y),
			transform.localScale.z);
		
		Destroy(GetComponent<Construct>());
	}
	
	public void Drop() {
		Detonate();
	}
	
	void FixedUpdate() {
		if (grabbed && !pause) {
			Coords c = Castle.GetCoords(transform.position);
			// In chapter 3, reaching the ladder cell also counts as leaving, so it detonates.
			if (Castle.IsInBounds(c) && Castle.IsInCastle(c)
				&& !(Game.game.chapter3 && c == Castle.ladderCoords)) {
				
				GetComponent<Goal>().SetCoords(c, false);
			}
			else {
				Detonate();
			}
			
			// clock
			skull.localScale = Vector3.zero;
			countdown -= Time.deltaTime;
			
			float facing = Mathf.Sign(transform.lossyScale.x);
			Vector3 frontScale = new Vector3(facing, 1, facing);
			
			int toShoMax = (int)(countdown / numberDownTime * numbers.Length);
			for (int i = 0; i < numbers.Length; i++) {
				if (countdown < numberDownTime) {
					// In the last numberDownTime seconds, the skull shows only while
					// sin(countdown/numberDownTime) is above 0.5. For example, 0.9 of 1 gives
					// about 0.78, so it shows, and below about 0.52 it hides.
					float blink = Mathf.Sin(countdown / numberDownTime) > 0.5f ? 1 : 0;
					skull.localScale = new Vector3(blink, blink, blink);
				}
			}
		}
		
		if (countdown <= 0) {
			Detonate();
		}
	}

	void Detonate() {
		// Once only: the object stays until the end of the frame, through more physics steps.
		if (!enabled) return;
		enabled = false;
			
		Vector3 p = transform.position;
		Vector3 p2 = p;
		// Only inside castle bounds is the explosion snapped to the floor centre and given damage.
		// Outside, only the visual effect plays.
		if (Castle.IsInBounds(Castle.GetCoords(p2))) {
			p2.y = Castle.GetFloorCenter(Castle.GetCoords(p2)).y;
			Game.ExplosionBombMinion(p2);
			Game.ExplosionDamage(p, range, damage, gameObject, Random.value < fireChance);
		}
		else {
			Game.ExplosionBombMinion(p2);
		}
		
		// This needs the decoy to still be parented to a Character, as Grab leaves it.
		transform.parent.GetComponent<Character>().DecoyPrincessExploded();
		GetComponent<Goal>().Destroyed();
		Destroy(gameObject);
		Audio.Play(explodeClip);
	}
	
	void OnPlace() {
		Construct construct = GetComponent<Construct>();
		GetComponent<Goal>().SetCoords(construct.GetOrigin(), false);
	}
}
