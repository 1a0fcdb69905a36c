using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The shield powerup around a scream machine (child "PrincessShield", tag "PrincessShield", with
/// an Attackable). Deployed, it keeps heroes from grabbing the princess: they must break it first.
/// activated holds while any shield is up.
/// </summary>
public class PrincessShield : MonoBehaviour
{
	public static bool activated;

	static List<PrincessShield> shields = new List<PrincessShield>();

	[HideInInspector] public bool active;

	void Awake()
	{
		shields.Add(this);
		Attackable a = GetComponent<Attackable>();
		a.onDie = OnDie;
		a.onHit = OnHit;
		Show(false);
	}

	void OnDestroy()
	{
		shields.Remove(this);
	}

	/// <summary>
	/// Is a shield up over the scream machine in this section of this floor?
	/// </summary>
	public static bool activeForCoords(int section, int floor)
	{
		foreach (PrincessShield shield in shields)
		{
			if (!shield || !shield.active)
				continue;
			Coords c = shield.transform.parent.GetComponent<Construct>().GetOrigin();
			if (c.y == floor && Castle.GetSection(c) == section)
				return true;
		}
		return false;
	}

	public void Deploy()
	{
		active = true;
		activated = true;
		GetComponent<Attackable>().ResetHealth();
		Show(true);
	}

	void Show(bool show)
	{
		Jive.Show(transform, show);
		if (collider)
			collider.enabled = show;
	}

	void OnHit(float damage, GameObject hitter)
	{
		GetComponent<Effects>().FlashWhite();
	}

	void OnDie()
	{
		active = false;
		Show(false);
		activated = false;
		foreach (PrincessShield shield in shields)
			activated |= shield && shield.active;
	}
}
