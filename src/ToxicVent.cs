using UnityEngine;

/// <summary>
/// Toxic vent on the floor: a hero passing over it who is not poisoned yet takes damage and is
/// poisoned for duration seconds.
/// </summary>
public class ToxicVent : MonoBehaviour
{
	public float damage;
	public float duration = 1f;

	void Start()
	{
		Attackable a = GetComponent<Attackable>();
		a.onDie = OnDie;
		a.onHit = OnHit;
	}

	void OnTriggerStay(Collider other)
	{
		if (other.gameObject.layer != Layers.enemy || Construct.IsLifted(gameObject))
			return;
		Character c = other.GetComponent<Character>();
		if (c && !c.HasInfluence(Character.Inf.Poison))
		{
			c.attackable.Hit(damage, gameObject);
			c.Influence(Character.Inf.Poison, duration);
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
}
