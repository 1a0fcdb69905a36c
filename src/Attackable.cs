using UnityEngine;

// This component relays damage to a character.
// It must exist on the same GameObject as the character.
public class Attackable : MonoBehaviour, Center
{
	const float lifeguardRevivePortion = .5f; // The proportion of life the lifeguard revives with
	public delegate void OnHitDelegate(float damage, GameObject hitter);
	public delegate void OnDieDelegate();
	public Attackable shield; // This attackable is actually a shield for another
	public float health;
	public float healthNow;
	public OnHitDelegate onHit;
	public OnDieDelegate onDie;
	public bool dismantleOnly = true;
	
	public bool isDead
	{
		get
		{
			return healthNow <= 0;
		}
	}
	
	public bool isFullHealth
	{
		get
		{
			return healthNow >= health;
		}
	}
	
	// Returns whether the character would be killed by this damage
	public bool WillDie(float damage)
	{
		return shield == false && healthNow - damage <= 0;
	}
	
	void Start()
	{
		ResetHealth();
	}
	
	public void Hit (float damage, GameObject hitter, float critChance = 0, bool callOnHit = true)
	{	
		// If this object has a shield, damage the shield instead.
		if ( shield )
		{
			// Crit chance and callOnHit are not passed on, so a shield always takes plain damage
			// with onHit called.
			shield.Hit(damage, hitter);
			return;
		}
		
		// Random.value lies in [0,1], so a critChance of 0 never crits and 1 always does; a crit
		// doubles damage before it is subtracted.
		bool crit = Random.value < critChance;
		if ( crit )
		{
			damage *= 2;
			// The crit effect reads Character, so a crit on an attackable without a Character
			// component fails here.
			Vector3 pos = GetComponent<Character>().center; // It's a character
			Instantiate(Protos.criticalHit,pos,Quaternion.identity);
			Audio.Play(Audio.audioIns.criticalHit);
		}
		
		// What was the character's health opriginally?
		float healthOrg = healthNow;
		
		healthNow -= damage;
		healthNow = Mathf.Max(0, healthNow);
		
		// Call the appropriate events
		if ( callOnHit )
			onHit(damage,hitter);
		// Firing onDie only on the hit that crosses from positive health to zero keeps later hits
		// on a dead target from raising it again.
		if ( isDead && healthOrg > 0 )
			onDie();
	}
	
	public void Heal (float healthAdd)
	{
		healthNow = Mathf.Clamp(healthNow+healthAdd,0,health);
	}
	
	public void ResetHealth()
	{
		healthNow = health;
	}
	
	public void Revive ()
	{
		// With health 100 a revive sets health to 50, whatever it was before.
		healthNow = health * lifeguardRevivePortion;
	}
	
	public void Destroy()
	{
		onDie();
	}
	
	// The center of the thing the attackble is attached to
	public Vector3 center { get {
		// Falls through to the parent's Construct, so an attackable on none of these needs a
		// Construct parent.
		return GetComponent<Construct>() ? GetComponent<Construct>().center : 
			   GetComponent<Minion>() ? GetComponent<Minion>().center :
			   GetComponent<Character>() ? GetComponent<Character>().center :
			   transform.parent.GetComponent<Construct>().center;
	} }

	public Vector3 Center()
	{
		return center;
	}
}
