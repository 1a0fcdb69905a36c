using UnityEngine;

/// <summary>
/// A shot from a trap (harpoon, fireball, laser, cannon ball, acid drip): it flies along its own x
/// axis and hits the first hero it meets with damage (critChance) and, by infChance, its
/// influence; it is gone past range.
/// </summary>
public class Projectile : MonoBehaviour
{
	public float speed = 20f;
	public float damage;
	public float critChance;
	public Character.Inf influence = Character.Inf.None;
	public float infChance = 1f;
	public float range = 40f;
	public float explodeRange = 3f;
	[HideInInspector] public GameObject firer;
	[HideInInspector] public bool explode;     // explodes where it hits

	Vector3 start;
	bool spent;

	void Start()
	{
		start = transform.position;
	}

	void FixedUpdate()
	{
		transform.position += transform.right * speed * Time.deltaTime;
		if ((transform.position - start).magnitude > range)
			Destroy(gameObject);
	}

	void OnTriggerEnter(Collider other)
	{
		if (spent || other.gameObject.layer != Layers.enemy)
			return;
		Character c = other.GetComponent<Character>();
		if (!c)
			return;
		c.GetComponent<Attackable>().Hit(damage, firer ? firer : gameObject, critChance);
		if (Random.value < infChance)
			c.Influence(influence);
		if (explode)
		{
			Game.Explosion(c.transform.position);
			Game.ExplosionDamage(c.transform.position, explodeRange, damage, gameObject, influence == Character.Inf.Fire);
		}
		spent = true;
		Destroy(gameObject);
	}
}
