/*
 * The object is a shield that a character, or another shield, holds, and that has its own
 * Attackable health. Hold links a holder to it, and OnEnable routes its Attackable hit and death
 * callbacks here. On death it passes any shield it was holding on to the character, detaches from
 * the hierarchy, and becomes a thrown physics body. It then tells the root character that the
 * shield is lost. Snatch moves it onto another transform along the same handover path, and Update
 * removes it once it falls below y = -40.
 */
using UnityEngine;

public class Shield : MonoBehaviour
{
	/*-------------+
	| Constants    |
	+-------------*/

	const float knockoffSpeed = 5;
	const float knockoffAngularSpeed = 2;



	/*-------------+
	| Constructors |
	+-------------*/

	public void Hold(Attackable attackable)
	{
		// The holder's shield slot receives this object's Attackable. ChangeShields uses this to
		// hand an inner shield on to the character.
		holder = attackable;
		holder.shield = GetComponent<Attackable>();
	}



	/*-------------+
	| Variables    |
	+-------------*/

	public Attackable holder;



	/*-------------+
	| Monobehaviors|
	+-------------*/

	void OnEnable()
	{
		Attackable attackable = GetComponent<Attackable>();
		attackable.onHit = OnHit;
		attackable.onDie = OnDie;
	}

	void OnHit(float damage, GameObject hitter)
	{
		GetComponent<Effects>().FlashWhite();
	}

	void OnDie()
	{
		// The slot is cleared first because ChangeShields may fill it again with the shield this
		// one was holding.
		holder.shield = null;
		ChangeShields();
		// The root holder has to be found before unparenting, because GetRootHolder walks up
		// through the parent chain.
		Character prevHolder = GetRootHolder();
		transform.parent = null;
		transform.position -= new Vector3(0, 0, 5);
		rigidbody.isKinematic = false;
		rigidbody.useGravity = true;
		// The shield is thrown back from the way the holder faces, with 5 added upward. With
		// facing 1 and a holder velocity of (2,0,0), it gets (2-5, 5, 0) = (-3,5,0).
		rigidbody.velocity = prevHolder.rigidbody.velocity + new Vector3(-prevHolder.facing * knockoffSpeed, 5, 0);
		rigidbody.angularVelocity = new Vector3(0, 0, knockoffAngularSpeed);
		prevHolder.LoseShield(this);
	}



	/*-------------+
	| Utilities    |
	+-------------*/

	public void Snatch(Transform attachTo)
	{
		holder.shield = null;
		ChangeShields();
		GetRootHolder().LoseShield(this);
		transform.parent = attachTo;
		// A name containing "snorkel" keeps its current scale. Every other shield is reset to unit
		// scale under the new parent.
		if(gameObject.name.ToLower().Contains("snorkel"))
		{
			
		}
		else
		{
			transform.localScale = new Vector3(1, 1, 1);			
		}
		transform.localPosition = new Vector3(0, 0, 0);
	}

	public bool isHeld
	{
		get{
			// The implicit Transform-to-bool conversion gives true whenever the shield has any
			// parent.
			return transform.parent;
		}
	}
	
	void Update() {
		if (transform.position.y < -40) {
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// This only acts when the holder has a Character. Whatever shield this shield was holding is
	/// then handed to that character through Hold.
	/// </summary>
	void ChangeShields()
	{
		Character holderCharacter = holder.GetComponent<Character>();
		if(holderCharacter)
		{
			Attackable shield = GetComponent<Attackable>().shield;
			if(shield)
			{
				shield.GetComponent<Shield>().Hold(holderCharacter.GetComponent<Attackable>());
			}
		}
	}

	/// <summary>
	/// The walk starts at this object itself and climbs through the parents until a Character is
	/// found. Some ancestor must therefore have one.
	/// </summary>
	public Character GetRootHolder()
	{
		Character toReturn;
		Transform attempt = transform;
		do
		{
		toReturn = attempt.GetComponent<Character>();
		attempt = attempt.parent;
		} while(!toReturn);
		return toReturn;
	}
}
