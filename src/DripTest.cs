/*
 * Waits a random 0 to 1.5 seconds, then plays the attack clip once and parks the timer at a huge
 * value.
 */
using UnityEngine;

public class DripTest : MonoBehaviour
{
	float timer = 0;
	void Start()
	{
		timer = Random.Range(0.0f, 1.5f);
	}
	
	void FixedUpdate()
	{
	    if( timer > 0 )
		{
	      timer -= Time.deltaTime;
	    }

	    if( timer < 0 )
		{
			print("BLEAGH!!");
			var anim = GetComponent<Animation>();
		
			anim.Stop();
			anim.Play("attack");
	      timer = 99999;
	    }
	}
}
