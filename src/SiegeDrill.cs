/*
 * The drill is a one-off siege effect. Initialize places it on a castle floor tile and mirrors it
 * for the right side, and OnEnable plays its sound. Update waits for the drill's "enable"
 * animation to finish, then destroys the dust, dirt, drill and door emitter objects, and then this
 * component. The door brick and door dust stay behind.
 */
using UnityEngine;

public class SiegeDrill : MonoBehaviour
{
	/*-------------+
	| PREFABRICATES|
	+-------------*/
	
	public Transform dust;
	public Transform dirt;
	public Animation drill;
	public Transform doorDust;
	public Transform doorBrick;
	public Transform doorEmitters;
	public Vector3 anchor;
	
	/*-------------+
	| Construction |
	+-------------*/
	
	public void Initialize(Coords to, bool isLeft)
	{
		// For the right side, the dust and dirt lose their yaw, the door pieces have theirs
		// negated, and the whole object is mirrored on x.
		if(!isLeft)
		{
			// dust
			Vector3 temp = dust.eulerAngles;
			dust.eulerAngles = new Vector3(temp.x, 0, temp.z);
			// dirt
			temp = dirt.eulerAngles;
			dirt.eulerAngles = new Vector3(temp.x, 0, temp.z);
			// doorDust
			temp = doorDust.eulerAngles;
			doorDust.eulerAngles = new Vector3(temp.x, -temp.y, temp.z);
			// doorBrick
			temp = doorBrick.eulerAngles;
			doorBrick.eulerAngles = new Vector3(temp.x, -temp.y, temp.z);
			
			// Anchor is changed in place, so a second right-side call flips it back. With an
			// anchor of (2,0,0), the drill lands at the floor center plus (2,0,0).
			anchor.x *= -1;
			
			transform.localScale = new Vector3(-1, 1, 1);
		}
		transform.position = Castle.GetFloorCenter(to) - anchor;
			
	}
	
	/*-------------+
	| Updatable    |
	+-------------*/
	
	void Update()
	{
		if(Jive.IsFinished(drill.animation["enable"]))
		{
			Destroy(dust.gameObject);
			Destroy(dirt.gameObject);
			Destroy(drill.gameObject);
			Destroy(doorEmitters.gameObject);
			Destroy(this);
		}
	}
	
	void OnEnable()
	{
		Audio.Play(Audio.audioIns.siegeDrill);
	}
}
