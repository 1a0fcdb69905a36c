using UnityEngine;

/// <summary>
/// The princess (a Goal of type princess). In her scream machine she screams screams into the
/// pool every screamTime seconds; a hero can grab her and carry her off (the night is lost once
/// he takes her out of the castle), the flying monkey carries her back to the machine.
/// </summary>
public class Princess : MonoBehaviour
{
	public static Princess princess;          // the first princess awake
	public static bool grabbedThisNight;     // a hero picked a princess up this night (no crown)
	public static int xToMe = 1;              // x step of a hero outside the castle toward it

	public Construct screamMachine;
	public Animation machine;                 // the scream machine's animation
	[HideInInspector] public bool inMachine;
	public bool beach;                        // a beach princess screams screamCountPerScreamBeach
	public float screamTime = 1f;             // seconds between screams

	float screamTimeNow;
	Vector3 scaleNatural;

	void Awake()
	{
		if (!princess)
			princess = this;
		scaleNatural = transform.localScale;
	}

	void FixedUpdate()
	{
		// Scream into the pool, in the machine or carried.
		screamTimeNow -= Time.deltaTime;
		if (screamTimeNow <= 0)
		{
			screamTimeNow = screamTime;
			if (!Game.game.lockScreamAccrual)
			{
				Game.Scream(inMachine, beach);
				if (inMachine && machine)
					machine.Play("scream");
			}
		}

		if (inMachine)
			return;

		// Out of the machine: the goal follows her; a hero taking her out of the castle wins.
		Coords c = Castle.GetCoords(transform.position);
		// Dropped: she lands on a floor as a hero does, and waits there.
		if (rigidbody && rigidbody.velocity.y < 0 && transform.position.y <= Castle.GetFloorCenter(c).y && Castle.IsWalkable(c))
		{
			rigidbody.velocity = Vector3.zero;
			rigidbody.useGravity = false;
			transform.position = new Vector3(transform.position.x, Castle.GetFloorCenter(c).y, transform.position.z);
		}
		bool inCastle = Castle.IsInBounds(c) && Castle.IsInCastle(c);
		if (inCastle)
			GetComponent<Goal>().SetCoords(c);
		else if (carrier && Game.playing)
			Game.Lose();
	}

	Character carrier
	{
		get { return transform.parent ? transform.parent.GetComponent<Character>() : null; }
	}

	public void Show(bool show)
	{
		Jive.Show(transform, show);
	}

	/// <summary>
	/// Back in her scream machine, whoever held her; heroes head for the machine again.
	/// </summary>
	public void ReturnToMachine()
	{
		bool wasOut = !inMachine;
		inMachine = true;
		transform.parent = null;
		transform.localScale = scaleNatural;
		transform.position = screamMachine.transform.position;
		if (rigidbody)
		{
			rigidbody.velocity = Vector3.zero;
			rigidbody.useGravity = false;
		}
		GetComponent<Goal>().SetCoords(screamMachine.GetOrigin(), true);
		if (wasOut && Game.game && Game.game.evilstein)
			Game.game.evilstein.OnPrincessReturned();
	}

	public void Grab(Character grabberChar)
	{
		Carry(grabberChar.transform, grabberChar.carryOffset);
		grabbedThisNight = true;
		Challenge.ReportPrincessPickedUp();
		Audio.Play(Audio.audioIns.princessSeized);
		Game.game.evilstein.OnPrincessPickedUp();
		RecaptureButton button = FindObjectOfType(typeof(RecaptureButton)) as RecaptureButton;
		if (button)
			button.Enable(true);
	}

	public void Grab(FlyingMonkey monkey)
	{
		Carry(monkey.transform, monkey.carryOffset);
	}

	void Carry(Transform grabber, float offset)
	{
		inMachine = false;
		transform.position = grabber.position + Vector3.up * offset;
		transform.parent = grabber;
		if (rigidbody)
		{
			rigidbody.velocity = Vector3.zero;
			rigidbody.useGravity = false;
		}
		// Keep her natural size, and unflipped by the carrier's facing.
		Vector3 parentScale = grabber.localScale;
		transform.localScale = new Vector3(
			scaleNatural.x / Mathf.Abs(parentScale.x),
			scaleNatural.y / Mathf.Abs(parentScale.y),
			transform.localScale.z);
	}

	/// <summary>
	/// Let go where she is (her carrier died or the monkey let go); she falls to the floor and
	/// waits there. Nothing happens while she is in her machine.
	/// </summary>
	public void Drop()
	{
		if (inMachine)
			return;
		transform.parent = null;
		transform.localScale = scaleNatural;
		if (rigidbody)
			rigidbody.useGravity = true;
	}

	/// <summary>
	/// Taken from whoever carries her (the caller puts her back in her machine).
	/// </summary>
	public void Teleport()
	{
		Character c = carrier;
		transform.parent = null;
		transform.localScale = scaleNatural;
		if (c)
			c.PrincessSnatched();
	}
}
