/*
 * A placed boulder that rolls under physics, steered by device tilt, and damages characters in
 * proportion to its speed. OnPlace, hooked as the Construct callback, turns on rolling and
 * gravity. Update turns tilt into dir and keeps the graphics on the body. FixedUpdate pushes the
 * body, caps its speed, sets damage and unsticks it from ledges. OnTriggerEnter spends a hit on
 * each damaged character, advancing cracks and crumbling when no hits are left.
 */
using UnityEngine;

public class Boulder : MonoBehaviour {
	
	public Transform transform;
	public Rigidbody rigidbody;
	public Transform gfx;
	public Animator animator;
	public GameObject particles;
	public float accel;
	public float speedMax;
	private float dir;
	public float speedMinForDamage;
	public float damageMax;
	private float damage;
	private bool rolling;
	public float popOutXVel = 1;
	public float popOutYVel = 1;
	public float popOutDelay = 0.5f;
	private float popOutDelayNow;
	public float yGfxOffset;
	public int hitsLeft;
	public int hitsPerCrack;
	private int crackNumber;
	public AudioClip[] audioClipRoll;
	public AudioClip audioClipCrumble;
	
	public float thresh = 0.1f;
    public float sensitivity = 5f;
	
	private bool movingLeft, movingRight;
	
	
	void Start() {
		GetComponent<Construct>().onPlace = OnPlace;
		popOutDelayNow = popOutDelay;
	}
	
	void FixedUpdate() {
		
		if (rolling) {
			// roll-a-long constant acceleration
			rigidbody.AddForce(new Vector3(dir*accel, 0, 0), ForceMode.Acceleration);
			
			// if settles on a ledge, nudge forward to kick off
			Coords myC = Castle.GetCoords(transform.position);
			Coords westC = new Coords(myC.x-1, myC.y);
			Coords eastC = new Coords(myC.x+1, myC.y);
			int mySect = Castle.GetSection(myC);
			// When stopped with no solid floor in its cell and no open neighbour, it waits
			// popOutDelay and then hops with dir-scaled velocity.
			bool settled = Jive.IsZero(rigidbody.velocity, 0.1f);
			bool floorInFront = Castle.IsSolidFloor(myC);
			
			if (settled && !floorInFront) {
				// A neighbour counts as open only if it has no solid floor, lies in the same
				// section and is not an empty tile.
				bool westClear = !Castle.IsSolidFloor(westC) && Castle.GetSection(westC) == mySect && Castle.GetTile(westC) != Tile.Empty;
				bool eastClear = !Castle.IsSolidFloor(eastC) && Castle.GetSection(eastC) == mySect && Castle.GetTile(eastC) != Tile.Empty;
				if (!westClear && !eastClear) {
					popOutDelayNow -= Time.deltaTime;
					if (popOutDelayNow <= 0) {
						popOutDelayNow = popOutDelay;
						rigidbody.velocity = new Vector3(dir*popOutXVel, popOutYVel, 0);
					}
				}
			}
			
			// max speed
			float speed = rigidbody.velocity.magnitude;
			if (speed > speedMax) {
				rigidbody.velocity *= speedMax / speed;
			}
			
			// damages at certain speed
			if (speed >= speedMinForDamage) {
				// Damage is linear in speed: with damageMax 10 and speedMax 5, speed 4 gives 8.
				// Speed is read before the cap, so on that tick it can exceed damageMax.
				damage = damageMax * speed / speedMax;
			}
			else {
				damage = 0;
			}
			
			// The roll sound plays once each time the boulder changes direction faster than 1
			// unit/s. The index runs from 0 to 2, so audioClipRoll needs at least three clips.
			if (rigidbody.velocity.x > 1 && !movingRight)
			{
				movingRight = true;
				movingLeft = false;
				int i = Random.Range(0,3);
				if(Game.playing) Audio.Play(audioClipRoll[i]);
			}
			
			if (rigidbody.velocity.x < -1 && !movingLeft)
			{
				movingLeft = true;
				movingRight = false;
				int i = Random.Range(0,3);
				if(Game.playing) Audio.Play(audioClipRoll[i]);
			}
		}
	}
	
	void Update() {
		// Tilt readings under thresh count as level. Other readings are scaled by sensitivity and
		// clamped to -1..1, so 0.12 × 5 gives 0.6.
		float angle = Vector3.Dot(Input.acceleration, Vector3.right);
        if (Mathf.Abs(angle) < thresh) angle = 0f;
        dir = Mathf.Clamp(angle * sensitivity, -1f, 1f);
		
		
		gfx.position = transform.position - new Vector3(0f, yGfxOffset, 0f);
		gfx.rotation = transform.rotation;
	}
	
	void OnPlace() {
		rolling = true;
		rigidbody.useGravity = true;
	}
	
	void OnTriggerEnter(Collider other) {
		Character ca = other.GetComponent<Character>();
		if (ca && damage > 0) {
			ca.Tumble(rigidbody.velocity, damage);
			hitsLeft--;
			
			// crack animations
			if (hitsLeft % hitsPerCrack == 0) {
				crackNumber++;
				if (crackNumber > 3) crackNumber = 3;
				animator.SetBool("Crack"+crackNumber, true);
			}
			
			Challenge.ReportBoulder();
			
			if (hitsLeft <= 0) {
				// fall apart
				rolling = false;
				damage = 0;
				animator.gameObject.SetActive(false);
				particles.SetActive(true);
				if (Game.playing)Audio.Play(audioClipCrumble);
				// The delay gives the crumble particles time to play before the object goes.
				Destroy(gameObject, 1.3f);
			}
		}
	}
	
	/// <summary>
	/// Returns whether any Boulder-tagged object other than except has its Construct origin on row
	/// y.
	/// </summary>
	public static bool BoulderAtFloor(int y, GameObject except) {
		GameObject[] boulders = GameObject.FindGameObjectsWithTag("Boulder");
		foreach (GameObject boulder in boulders) {
			if (boulder != except) {
				if (boulder.GetComponent<Construct>().GetOrigin().y == y) {
					return true;
				}
			}
		}
		return false;
	}	
}
