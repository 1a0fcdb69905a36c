/*
 * Slides a new castle floor in from the side. SetFloor builds it from width/2 random pieces, one
 * of them proto3 when the width is odd, and parks it xStart beyond its target. FixedUpdate waits
 * delaySlide, pushes the floor in, lets it overshoot and brakes it back, then snaps it into place
 * with particles. After delayClear it deletes the pieces and calls FloorAdded.
 */
using UnityEngine;

public class FloorAdd : MonoBehaviour
{
	int floor;

	public Transform dustP;
	public Transform woodChunk1P;
	public Transform woodChunk2P;

	Transform[] particleSystems = new Transform[3];

	public Transform[] protos2;
	public Transform proto3;
	
	float delayNow = 999999f;
	public float delaySlide = 1;
	public float delayClear = 1;
	public float overlap = .45f; // between floors
	public float xStart;
	float xTarg;

	public float speed = 1;
	float accel1 = 1;
	public float accel2 = 1;
	public float passLength = 1;
	
	bool sliding = false;
	bool passed = false;	

	void OnEnable()
	{
		var distance = xStart + passLength;
		// Constant deceleration from v² = 2ad that stops the floor over xStart plus passLength.
		// For example, speed 10 and distance 5 give 10.
		accel1 = speed * speed / (2 * distance);
	}

	public void SetFloor(int floor)
	{
		this.floor = floor;
		
		int width = Castle.GetFloorTileWidth(floor);
		int half = width / 2;

		int chosenOne = -1;
		bool odd = width % 2 == 1;
		// For width 7, half is 3, and one of pieces 0 to 2 is picked to become proto3.
		if(odd)
			chosenOne = Random.Range(0, half);

		Transform last = null;
		for(int i_half = 0; i_half < half; i_half ++)
		{
			bool chooseMe = odd && (i_half == chosenOne);
			
			var proto = chooseMe ?
				proto3 :
				protos2[Random.Range(0, 2)];
			
			Transform recent = Instantiate(proto, transform.position, Quaternion.identity) as Transform;
			
			if(i_half > 0)
			{
				Bounds lastBounds = last.renderer.bounds;
				Bounds bounds   = recent.renderer.bounds;
				// Sets each later piece flush against the previous one, pulled in by overlap.
				recent.position = lastBounds.center + new Vector3(lastBounds.extents.x + bounds.extents.x - overlap, 0, 0);
			}
			else // first, put it back so that the OUTSIDE edge is at the outside Castle edge and slide in
			{
				Bounds bounds = recent.renderer.bounds;
				recent.position = transform.position + new Vector3(bounds.extents.x, bounds.extents.y, 0);
			}
			
			last = recent;
			recent.parent = transform;
		}
		
		delayNow = delaySlide;
		sliding = false;
		passed = false;
		xTarg = Castle.GetStoreyLeftExtreme(floor) - overlap / 2;
		transform.position = new Vector3(xTarg + xStart, Castle.GetFloorBottom(floor), -4);
	}
	
	void FixedUpdate()
	{
		delayNow -= Time.deltaTime;
		
		if(delayNow <= 0)
		{
			delayNow = 999999f;
			
			Vector3 position = transform.position;
			// Only the first expiry starts the slide. After the snap sets x exactly to xTarg, the
			// next expiry takes the clearing branch.
			if(position.x != xTarg)
			{
				sliding = true;
				rigidbody.velocity = new Vector3(-speed, 0, 0);
			}
			else
			{
				foreach(Transform child in transform)
				{
					Destroy(child.gameObject);
				}
				
				Game.game.FloorAdded();
			}
		}
		
		if(sliding)
		{
			float x = transform.position.x;
			float accel = accel1;
			// Under accel1 the velocity stops being negative about passLength past xTarg. From
			// then on, Jive's braking toward xTarg is used.
			if(rigidbody.velocity.x >= 0)
			{
				passed = true;
			}
			
			if(passed)
			{
				accel = Jive.RealAccelerationToReach(xTarg - x, rigidbody.velocity.x, accel2);
				// When the return motion turns negative again, the slide ends and x is pinned to
				// xTarg.
				if(rigidbody.velocity.x < 0)
				{
					sliding = false;
					Vector3 p2 = transform.position;
					transform.position = new Vector3(xTarg, p2.y, p2.z);
					rigidbody.velocity = Vector3.zero;
					MakeParticleSystems();
					delayNow = delayClear;
					return;
				}
			}
			
			rigidbody.AddForce(new Vector3(accel, 0, 0));
		}
	}
	
	void MakeParticleSystems()
	{
		var pos = (Castle.GetWallCenter(new Coords(Castle.GetFloorStart(floor), floor)) + Castle.GetWallCenter(new Coords(Castle.GetFloorEnd(floor), floor))) * 0.5f;
		pos.y -= 0.938326f;
		pos.z = -5;

		particleSystems[0] = Instantiate(dustP,  pos, dustP.rotation) as Transform;
		particleSystems[1] = Instantiate(woodChunk1P,     pos, woodChunk1P.rotation) as Transform;
		particleSystems[2] = Instantiate(woodChunk2P,     pos, woodChunk2P.rotation) as Transform;
	}
}
