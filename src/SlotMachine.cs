using UnityEngine;

/// <summary>
/// The slot machine: a tap spins it (when it is not cooling down); after spinTime it pays out by
/// winChance times luck, hitting every hero within range on its floor for damage. Either way it
/// cools down for cooldown seconds.
/// </summary>
public class SlotMachine : MonoBehaviour
{
	public float luck = 1f;
	public float winChance = 0.5f;
	public float damage;
	public float range = 6f;
	public float spinTime = 1f;
	public float cooldown;
	public GameObject tapMe;

	float cooldownNow;
	float spinNow = -1f;

	void Start()
	{
		GetComponent<Pickable>().onTapReleaseDelegate = OnTap;

		Attackable a = GetComponent<Attackable>();
		a.onDie = OnDie;
		a.onHit = OnHit;

		tapMe = TapMe.Make(GetComponent<Construct>());
	}

	void OnTap()
	{
		if (cooldownNow <= 0f && spinNow < 0)
		{
			animation.Play("spin");
			spinNow = spinTime;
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

		if (spinNow < 0)
			return;
		spinNow -= Time.deltaTime;
		if (spinNow >= 0)
			return;
		cooldownNow = cooldown;
		if (Random.value < winChance * luck)
		{
			animation.Play("win");
			Game.ExplosionDamage(GetComponent<Construct>().center, range, damage, gameObject);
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
