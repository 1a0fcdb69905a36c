using UnityEngine;

/// <summary>
/// The stomper hangs from the ceiling; a tap drops it (if its cooldown has run out) and, stompTime
/// into the drop, every hero on its tile takes damage. Then it winds back up for cooldown seconds.
/// </summary>
public class Stomper : MonoBehaviour
{
	public float cooldown;
	[HideInInspector] public float cooldownNow;
	public float damage;
	public float stompTime = 0.3f;
	public GameObject tapMe;

	float stompNow = -1f;

	void Start()
	{
		GetComponent<Pickable>().onTapReleaseDelegate = OnTap;

		Attackable a = GetComponent<Attackable>();
		a.onDie = OnDie;
		a.onHit = OnHit;

		tapMe = TapMe.Make(GetComponent<Construct>());
	}

	public bool InCooldown()
	{
		return cooldownNow > 0f;
	}

	void OnTap()
	{
		if (cooldownNow <= 0f)
		{
			animation.Play("attack");
			cooldownNow = cooldown;
			stompNow = stompTime;
			tapMe.SetActive(false);
		}
		else
		{
			Audio.Play(Audio.audioIns.cantAfford);
		}
	}

	void FixedUpdate()
	{
		float oldCDN = cooldownNow;
		cooldownNow -= Time.deltaTime;
		if (oldCDN > 0 && cooldownNow <= 0)
			tapMe.SetActive(true);

		if (stompNow < 0)
			return;
		stompNow -= Time.deltaTime;
		if (stompNow < 0)
			Stomp();
	}

	void Stomp()
	{
		foreach (Character c in CharMap.GetCharacters(GetComponent<Construct>().GetOrigin()))
		{
			if (c && c.canBeAttacked)
			{
				c.attackable.Hit(damage, gameObject);
				Challenge.ReportStomperAttack();
			}
		}
	}

	void OnDie()
	{
		Jive.TrapOnDie(gameObject);
	}

	void OnHit(float damage, GameObject hitter)
	{
		Jive.TrapOnHit(gameObject, damage, hitter);
	}

	void OnDestroy()
	{
		Destroy(tapMe);
	}
}
