/*
 * Sends one flying monkey across the screen to the princess. It grabs her, flies off one edge,
 * re-enters from the other side at her machine's floor and drops her at the machine. The static
 * monkey field holds the last instance to run Awake. Go spawns the prefab, disables the recapture
 * button and, for recaptures, reports to Challenge. While heading in or out, the monkey tumbles
 * touched characters whose DropCarriedGoal returns false.
 */
using UnityEngine;

public class FlyingMonkey : MonoBehaviour
{
	enum State
	{
		done,
		toPrincess,
		toScreen,
		toMachine
	}
	
	static FlyingMonkey monkey;
	public float startX = 1f;
	public float speed = 1;
	
	State state = State.toPrincess;
	static Princess princess;

	public float carryOffset = 0;

	bool recapture;

	void Awake()
	{
		monkey = this;
	}

	public static bool Go(bool recapture)
	{
		// While a monkey is still flying, a recapture request is refused. Any other request
		// removes the current monkey, first returning a princess it carries to her machine. The
		// recursive Go then spawns a fresh monkey, though the outer call still returns false.
		if(monkey && monkey.state != State.done)
		{
			if(!recapture)
			{
				//remove from monkey
				if(monkey.transform.GetComponentInChildren<Princess>())
				{
					print ("MONKEY ALREADY RECAPTURING, FORCING END");
					
					princess.GetComponent<Goal>().Drop();
					princess.ReturnToMachine();
				}

				monkey.state = State.done;
				DestroyImmediate(monkey.gameObject);
				Go(false);
			}
			return false;
		}
		
		// Set after the busy check so a refused or forced call leaves the running monkey's princess.
		princess = recapture ? Game.game.seizedPrincess : Game.game.princess;
		Transform recent = Instantiate(Protos.flyingMonkey, Vector3.zero, Protos.flyingMonkey.rotation) as Transform;
		recent.GetComponent<FlyingMonkey>().Begin(recapture);
		
		RecaptureButton button = (RecaptureButton)FindObjectOfType(typeof(RecaptureButton));
		button.Enable(false);
		
		if(recapture)
			Challenge.ReportRecapture();
		return true;
	}

	void Begin(bool recapture)
	{
		transform.position = new Vector3(startX, Castle.GetFloorCenter(Castle.GetCoords(princess.transform.position)).y, 0);		
		rigidbody.velocity = new Vector3(-speed, 0, 0);
		this.recapture = recapture;
	}
	
	void FixedUpdate()
	{
		switch(state)
		{
		case State.done :
			if(Mathf.Abs(transform.position.x) > Mathf.Abs(startX))
			{
				Destroy(gameObject);		
			}
			break;
		case State.toPrincess :
			Transform pt = princess.transform;
			
			Princess sis = Game.game.GetOtherPrincess(princess);
			
			// The gap to the princess changing sign against the velocity means the monkey has just
			// passed her. The test works from either direction.
			if(Mathf.Sign(pt.position.x - transform.position.x) != Mathf.Sign(rigidbody.velocity.x))
			{
				if(sis && !sis.inMachine)
				{
					sis.gameObject.GetComponent<Goal>().Teleport();
					sis.ReturnToMachine();
				}
				
				Snatch (pt); 
				princess.Grab(this);
				
				if(recapture)
					Game.PlayChapterMusic();
				else
					Game.game.AddPlayableFloor3();
				state = State.toScreen;
			}
			break;
		case State.toScreen :
			// After passing startX on either side, the monkey moves to the opposite edge at the
			// machine's floor height and mirrors its sprite to fly back.
			if(Mathf.Abs(transform.position.x) > Mathf.Abs(startX))
			{
				transform.position = new Vector3(-startX, Castle.GetFloorCenter(princess.screamMachine.GetOrigin()).y, 0);
				rigidbody.velocity = new Vector3(speed, 0, 0);
				Vector3 scale = transform.localScale;
				scale.x = -scale.x;
				transform.localScale = scale;
				state = State.toMachine;
			}
			break;
		case State.toMachine :
			float x = princess.screamMachine.transform.position.x;
			// The same crossing test marks arrival at the machine.
			if(Mathf.Sign(x - transform.position.x) != Mathf.Sign(rigidbody.velocity.x))
			{
				print ("MONEKY DROPPED PRINCESS");
				princess.GetComponent<Goal>().Drop();
				princess.ReturnToMachine();

				Game.game.princess.gameObject.SetActive(true);
				if(Game.game.chapter4)
					Game.game.princess2.gameObject.SetActive(true);
				state = State.done;
			}
			break;
		}
	}
	
	void Snatch(Transform pt)
	{
		if(pt.parent)
		{
			Character c = pt.parent.GetComponent<Character>();
			c.PrincessSnatched();
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		if(state == State.toPrincess || state == State.toScreen)
		{
			Character charSmashed = other.GetComponent<Character>();
			if(charSmashed != null && !charSmashed.DropCarriedGoal())
			{
			
				Coords charSmashedC     = Castle.GetCoords(charSmashed.transform.position);
				
				// If we're in the bounds of the Castle and...
				if(charSmashed && Castle.IsInBounds(charSmashedC) && Castle.IsInCastle(charSmashedC))
				{		
					charSmashed.Tumble(new Vector3(-speed, 0, 0), 9999999f);
				}
			}
		}
	}
}
