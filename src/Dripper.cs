/*
 * Once settled and not lifted, plays a dripping attack loop, spawns acid drips on a timer and
 * grows a puddle on the floor below. FixedUpdate starts the attack and creates the puddle.
 * Jive.TickDelay then times each drip. Each drip is given this dripper and calls DripHit to
 * enlarge the puddle.
 */
using UnityEngine;

public class Dripper : MonoBehaviour {
	
	public float speed = .8f;
	public float dripDelay = 5;
	private float dripDelayNow = 99999f;
	public Transform dripProto;
	public float nozzleOffset = 1;
	public Transform puddleProto;
	public Transform puddle;
	private Vector3 puddleScaleNatural;
	private int hits;
	public float puddlePropPerHit = 1;
	
	void Start() {
		// The attack is held at speed 0 until settle ends, when FixedUpdate enables it at speed.
		animation["attack"].speed = 0;
		
		Attackable a = GetComponent<Attackable>();
		a.onDie = OnDie;
		a.onHit = OnHit;
		
		// The delay is scaled by the animation speed, so 5 at speed 0.8 becomes 6.25 seconds.
		dripDelay /= speed;
	}
	
	void FixedUpdate() {
		AnimationState attack = animation["attack"];
		AnimationState settle = animation["settle"];
		if (!attack.enabled && !Construct.IsLifted(gameObject)) {
			if (Jive.IsFinished(settle) || !settle.enabled) {
				settle.enabled = false;
				
				attack.speed = speed;
				attack.weight = 1;
				attack.enabled = true;
				
				dripDelayNow = dripDelay;
				
				puddle = Instantiate(puddleProto) as Transform;
				Coords origin = GetComponent<Construct>().GetOrigin();
				// Scans from the origin row down to 0 and places the puddle on the first solid
				// floor, starting it at zero scale.
				for (int y = origin.y; y >= 0; y--) {
					Coords floor = new Coords(origin.x, y);
					if (Castle.IsSolidFloor(floor)) {
						puddle.GetComponent<Construct>().SetOrigin(floor);
						puddleScaleNatural = puddle.localScale;
						puddle.localScale = Vector3.zero;
						break;
					}
				}
			}
		}
		
		
		if (Jive.TickDelay(attack, ref dripDelayNow, dripDelay)) {
			Transform t = TrapMeta.Instantiate(TrapMeta.ProjType.AcidDrip).transform;
			
			t.position = transform.position + Vector3.up * nozzleOffset;
			t.rotation = transform.rotation;
			t.GetComponent<Drip>().dripper = this;
		}
	}

	public void DripHit() {
		hits++;
		// The puddle grows linearly and stops at full size. With puddlePropPerHit 0.25, it is full
		// after four hits.
		float p = Mathf.Clamp(hits * puddlePropPerHit, 0, 1);
		puddle.localScale = puddleScaleNatural * p;
	}
	
	void OnDie() {
		Jive.TrapOnDie(gameObject);
	}
	
	void OnHit(float damage, GameObject hitter) {
		Jive.TrapOnHit(gameObject, damage, hitter);
	}
}
