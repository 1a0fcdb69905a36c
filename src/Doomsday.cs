using UnityEngine;

/// <summary>
/// The doomsday powerup (object tagged "Doomsday"): fired, it strikes after delay seconds and
/// deals damage to every hero inside the castle, then is ready again.
/// </summary>
public class Doomsday : MonoBehaviour
{
	[HideInInspector] public bool active;
	public float delay = 1f;
	public float damage = 9999f;

	float delayNow;

	public void Fire()
	{
		active = true;
		delayNow = delay;
		if (animation)
			animation.Play("fire");
	}

	void FixedUpdate()
	{
		if (!active)
			return;
		delayNow -= Time.deltaTime;
		if (delayNow > 0)
			return;
		active = false;
		foreach (Character c in FindObjectsOfType(typeof(Character)) as Character[])
		{
			Coords coords = Castle.GetCoords(c.transform.position);
			if (c.state != Character.State.doorDelay && Castle.IsInBounds(coords) && Castle.IsInCastle(coords))
				c.GetComponent<Attackable>().Hit(damage, gameObject);
		}
	}
}
