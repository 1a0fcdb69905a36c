using UnityEngine;

/// <summary>
/// Treadmill on the floor: it catches one running hero at a time and keeps him running in place
/// for duration seconds (shocked by shockChance), then throws him off, where he lands on this
/// floor; by explodeChance the throw ends in an explosion. It takes a new hero after cooldown.
/// </summary>
public class Treadmill : MonoBehaviour
{
	public float duration = 3f;
	public float shockChance;
	public float explodeChance;
	public float explodeDamage = 50f;
	public float explodeRange = 3f;
	public float cooldown = 1f;
	public Vector3 throwVelocity = new Vector3(4f, 6f, 0f);

	Character runner;
	float timeNow;
	float cooldownNow;

	void Start()
	{
		Attackable a = GetComponent<Attackable>();
		a.onDie = OnDie;
		a.onHit = OnHit;
	}

	void FixedUpdate()
	{
		cooldownNow -= Time.deltaTime;
		if (!runner)
		{
			runner = null;
			return;
		}
		timeNow -= Time.deltaTime;
		if (timeNow <= 0 || runner.attackable.isDead)
			Release();
	}

	void OnTriggerStay(Collider other)
	{
		if (runner || cooldownNow > 0 || other.gameObject.layer != Layers.enemy || Construct.IsLifted(gameObject))
			return;
		Character c = other.GetComponent<Character>();
		if (!c || c.state != Character.State.run || c.carriedGoal)
			return;
		runner = c;
		timeNow = duration;
		c.state = Character.State.treadmill;
		Challenge.ReportTreadmill(false);
		if (Random.value < shockChance)
			c.Influence(Character.Inf.Shock);
	}

	void Release()
	{
		Character c = runner;
		runner = null;
		cooldownNow = cooldown;
		if (c.attackable.isDead)
			return;
		Challenge.ReportTreadmill(true);
		c.rigidbody.velocity = throwVelocity;
		c.ChangeToJumpHold();
		if (Random.value < explodeChance)
		{
			Game.Explosion(c.transform.position);
			Game.ExplosionDamage(c.transform.position, explodeRange, explodeDamage, gameObject);
		}
	}

	void OnDie()
	{
		if (runner)
			Release();
		Jive.TrapOnDie(gameObject);
	}

	void OnHit(float damage, GameObject hitter)
	{
		Jive.TrapOnHit(gameObject, damage, hitter);
	}
}
