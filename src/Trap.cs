using UnityEngine;

/// <summary>
/// An automatic trap (spikes, buzzsaw, crossbow, fireball cannon). A hero in its trigger sets it
/// off; it strikes every cooldown seconds: a striking trap is attacked for that physics step, so
/// every hero touching it takes damage (Character.OnTriggerStay) and hitInf; a firing trap shoots
/// its projectile from the muzzle instead. explodeChance is the chance a strike also explodes.
/// </summary>
public class Trap : MonoBehaviour
{
	public float damage;
	public float critChance;
	public float cooldown = 1f;
	public float explodeChance;
	public float explodeRange = 3f;
	public Character.Inf hitInf = Character.Inf.None;
	public bool fires;
	public TrapMeta.ProjType projectile;
	public Transform muzzle;
	[HideInInspector] public bool attacked;

	float cooldownNow;
	bool heroNear;

	void Start()
	{
		Attackable a = GetComponent<Attackable>();
		if (a)
		{
			a.onDie = OnDie;
			a.onHit = OnHit;
		}
	}

	void FixedUpdate()
	{
		attacked = false;
		if (Construct.IsLifted(gameObject))
			return;
		cooldownNow -= Time.deltaTime;
		if (cooldownNow > 0 || !heroNear)
			return;
		heroNear = false;
		cooldownNow = cooldown;
		Attack();
	}

	void Attack()
	{
		if (animation)
			animation.Play("attack");
		bool explode = Random.value < explodeChance;
		if (fires)
		{
			Transform t = TrapMeta.Instantiate(projectile).transform;
			t.position = muzzle.position;
			t.rotation = muzzle.rotation;
			// A negative x scale faces left.
			if (Mathf.Sign(transform.localScale.x) == -1)
				t.Rotate(0f, 0f, 180f);
			Projectile proj = t.GetComponent<Projectile>();
			proj.firer = gameObject;
			proj.explode = explode;
			if (hitInf != Character.Inf.None)
				proj.influence = hitInf;
			return;
		}
		attacked = true;
		if (explode)
		{
			Vector3 center = GetComponent<Construct>().center;
			Game.Explosion(center);
			Game.ExplosionDamage(center, explodeRange, damage, gameObject, hitInf == Character.Inf.Fire);
		}
	}

	void OnTriggerStay(Collider other)
	{
		if (other.gameObject.layer != Layers.enemy)
			return;
		Character c = other.GetComponent<Character>();
		if (!c)
			return;
		heroNear = true;
		if (attacked)
			c.Influence(hitInf);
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
