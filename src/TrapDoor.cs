using UnityEngine;

/// <summary>
/// Trap door in the floor: a hero running onto it opens it and falls to the floor below
/// (Character.TrapDoorFall); it stays open while heroes fall through it (KeepOpen) and openTime
/// after, then shuts and is rebuilt for cooldown seconds before it can open again.
/// </summary>
public class TrapDoor : MonoBehaviour
{
	public float openTime = 0.5f;
	public float cooldown = 5f;
	[HideInInspector] public bool isOpen;

	float openNow;
	float cooldownNow;

	void Start()
	{
		Attackable a = GetComponent<Attackable>();
		a.onDie = OnDie;
		a.onHit = OnHit;
	}

	public void KeepOpen()
	{
		openNow = openTime;
	}

	void FixedUpdate()
	{
		cooldownNow -= Time.deltaTime;
		if (!isOpen)
			return;
		openNow -= Time.deltaTime;
		if (openNow <= 0)
		{
			isOpen = false;
			cooldownNow = cooldown;
			if (animation)
				animation.Play("close");
		}
	}

	void OnTriggerStay(Collider other)
	{
		if (other.gameObject.layer != Layers.enemy || Construct.IsLifted(gameObject))
			return;
		Character c = other.GetComponent<Character>();
		if (!c || c.state != Character.State.run)
			return;
		if (!isOpen)
		{
			if (cooldownNow > 0)
				return;
			isOpen = true;
			if (animation)
				animation.Play("open");
		}
		KeepOpen();
		c.TrapDoorFall();
		if (c.state == Character.State.trapDoorFall)
			Challenge.ReportTrapDoor();
	}

	void OnDie()
	{
		Jive.TrapOnDie(gameObject);
	}

	void OnHit(float damage, GameObject hitter)
	{
		Jive.TrapOnHit(gameObject, damage, hitter);
	}
}
