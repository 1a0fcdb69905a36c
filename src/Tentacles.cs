using UnityEngine;

/// <summary>
/// Tentacles whip the heroes under them from the ceiling every cooldown seconds: a hero holding a
/// shield has it snatched away (it then hangs from the grip), any other is hit (critChance) and
/// poisoned by poisonChance.
/// </summary>
public class Tentacles : MonoBehaviour
{
	public float damage;
	public float cooldown = 1f;
	public float critChance;
	public float poisonChance;
	public Transform grip;

	float cooldownNow;
	Character target;

	void Start()
	{
		Attackable a = GetComponent<Attackable>();
		a.onDie = OnDie;
		a.onHit = OnHit;
	}

	void FixedUpdate()
	{
		if (Construct.IsLifted(gameObject))
			return;
		cooldownNow -= Time.deltaTime;
		if (cooldownNow > 0 || !target)
			return;
		Character c = target;
		target = null;
		cooldownNow = cooldown;
		if (animation)
			animation.Play("attack");

		Attackable shield = c.attackable.shield;
		if (shield && shield.GetComponent<Shield>())
		{
			shield.GetComponent<Shield>().Snatch(grip ? grip : transform);
			return;
		}
		c.attackable.Hit(damage, gameObject, critChance);
		if (Random.value < poisonChance)
			c.Influence(Character.Inf.Poison);
	}

	void OnTriggerStay(Collider other)
	{
		if (other.gameObject.layer != Layers.enemy)
			return;
		Character c = other.GetComponent<Character>();
		if (c && c.canBeAttacked)
			target = c;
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
