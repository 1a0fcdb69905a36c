/*
 * The tower is a siege effect. Initialize hides it and the door. Go, which the X key also
 * triggers, starts every emitter child's particles, shows the tower and plays "intro". After
 * hitDelay seconds, Update activates the door and plays the explosion sound.
 */
using UnityEngine;

public class SiegeTower : MonoBehaviour
{
	/*-------------+
	| Consants     |
	+-------------*/
	
	public const float hitDelay = 5.836167f;
	
	
	/*-------------+
	| PREFABRICATES|
	+-------------*/
	
	public Transform emitters;
	public Animation tower;
	public Animation door;
	
	/// <summary>
	/// A value of -1 means no countdown is running. Calling Go again restarts the countdown.
	/// </summary>
	private float timer = -1;
	
	/*-------------+
	| Updatable    |
	+-------------*/
	
	void Update()
	{
		if(Input.GetKeyDown(KeyCode.X))
		{
			Go();
		}
	
		if(timer != -1)
		{
			timer -= Time.deltaTime;
			if(timer <= 0)
			{
				door.gameObject.SetActive(true);
				Audio.Play(Audio.audioIns.siegeTowerExplode);
				timer = -1;
			}
		}
	}


	
	/*-------------+
	| Construction |
	+-------------*/
	
	public void Initialize()
	{
		door.gameObject.SetActive(false);
		Jive.Show(tower.transform, false);
	}
	
	public void Go()
	{
		timer = hitDelay;
		// Every child of emitters must carry a ParticleSystem.
		foreach (Transform windowDropping in emitters)
		{
			ParticleSystem ps = windowDropping.GetComponent<ParticleSystem>();
			ps.Play();
		}
		Jive.Show(tower.transform, true);
		tower.Play("intro");
	}
}
