/*
 * The ladder is a siege ladder set beside a castle window. Once placed, it swings from upright to
 * a ±50 degree lean. rotateToFloor positions it and starts the swing. Update then interpolates the
 * angle over 1/1.9 ≈ 0.53 seconds and snaps to the final angle with a landing sound.
 */
using UnityEngine;

public class SiegeLadder : MonoBehaviour
{
	public int targetFloor;
	public float anchor;
	private float finalRotation;
	private float deltaTime;
	private float moveRate = 1.9f;
	
	public bool movingIn = false;
	
	public Transform anchorObject;
	
	public void rotateToFloor(int floor, bool left)
	{
		// Calls made while a swing is in progress are ignored.
		if(!movingIn)
		{
			movingIn = true;
			deltaTime = 0;
			targetFloor = floor;
			Transform target = left ? Castle.GetLeftWindow(targetFloor).transform : Castle.GetRightWindow(targetFloor).transform;
			
			// The offset from the window is mirrored on x: (-10.1, -7.9, 1) for a left window and
			// (10.1, -7.9, 1) for a right one.
			Vector3 poiImage = new Vector3(
				(left ? -1 : 1) * 10.1f, // x
				-7.9f,	 // y
				1	// z
				);
			
			finalRotation = left ? -50 : 50;
			
			if(left)
			{
				anchorObject.transform.localScale = new Vector3(-1, 1, 1);
			}
			
			transform.position = target.transform.position + poiImage;
			
			anchorObject.transform.localRotation = Quaternion.Euler(
				0,
				0,
				0
				);
		}
	}
	
	void Update()
	{
		if(movingIn)
		{
			deltaTime += Time.deltaTime;
			// The progress is deltaTime*1.9. At 0.263 s it is 0.5, which gives 25 degrees toward
			// the final 50.
			if((deltaTime * moveRate) > 1)
			{
				movingIn = false;
				Audio.Play(Audio.audioIns.siegeLadderLand);
				anchorObject.transform.localRotation = Quaternion.Euler(
					0,
					0,
					finalRotation
					);
			}
			else
			{
				anchorObject.transform.localRotation = Quaternion.Euler(
					0,
					0,
					Mathf.Lerp(0, finalRotation, deltaTime * moveRate)
					);
			}
		}
	}
}
