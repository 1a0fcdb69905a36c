/*
 * Moves a fired projectile in a straight line each physics step. Once it has reached or passed its
 * target's center, it destroys itself and hits that target. Fire must run first to set the firer,
 * the flipped angle, the velocity and the target.
 */
using UnityEngine;

public class Arrow : MonoBehaviour
{
	public float damage;
	public float speed;
	Vector3 velocity;
	Construct targetC;
	Minion targetM;
	bool isC = false;
	public GameObject firer;
	
	public void Fire(Attackable target, GameObject firer, float facing)
	{
		this.firer = firer;
		Vector3 euler = this.transform.eulerAngles;
		// A facing of -1 mirrors the angle, so 30 degrees becomes 150.
		euler.z = (facing == -1f ? 180f - euler.z : euler.z - 180f);
		this.transform.eulerAngles = euler;
		
		velocity = transform.right * speed * Mathf.Sign(transform.localScale.x);
		
		Construct c = target.GetComponent<Construct>();
		if (c)
		{
			isC = true;
			targetC = c;
		}
		else targetM = target.GetComponent<Minion>();
	}
	
	void FixedUpdate()
	{
		Vector3 pos = transform.position;
		transform.position += velocity * Time.deltaTime;
		Vector3 delta;

		if (isC && targetC || targetM)
		{
			delta = (targetC ? targetC.center : targetM.center) - pos;
			delta.z = 0;
		
			// A non-positive dot product means the target center, measured from the position
			// before this step, is no longer ahead.
			if (Vector3.Dot(delta, velocity) <= 0)
			{
				Destroy(this.gameObject);
				enabled = false;
				var attackTarget = (targetC ? targetC.GetComponent<Attackable>() : targetM.GetComponent<Attackable>());
				attackTarget.Hit(damage, firer, 0f, true);
			}
		}
		else Destroy(this.gameObject);
	}
}
