/*
 * A falling drop that damages the enemy it touches and may poison it. On hitting an enemy or the
 * castle it stops, drops gravity and plays its hit clip. The hit flag blocks a second hit. Update
 * destroys it when that clip ends or it falls below a fixed height.
 */
using UnityEngine;

public class Drip : MonoBehaviour
{
	public Dripper  dripper;
	public float damage;
	public float poisonChance;
	private bool hit;
	public AudioClip hitEnemyClip;
	
	void Update()
	{
		if(Jive.IsFinished(animation["hit"]) || transform.position.y < -26.80851f)
			Destroy(gameObject);
	}
	
	void Hit()
	{
		hit = true;
		animation.Play("hit");
		rigidbody.velocity = Vector3.zero;
		rigidbody.useGravity = false;
	}
	
	void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.layer == Layers.enemy && !hit)
		{
			other.GetComponent<Attackable>().Hit(damage, gameObject);
			if(Random.value < poisonChance)
				other.GetComponent<Character>().Influence(Character.Inf.Poison);
			Hit();
			Audio.Play(hitEnemyClip);
		}
	}
	
	void OnCollisionEnter(Collision collision)
	{
		if(collision.collider.gameObject.layer == Layers.castle && !hit)
		{
			Hit();
			if(dripper) dripper.DripHit();
		}
	}
}
