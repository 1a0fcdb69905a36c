/*
 * Chooses a local position from the resolution scale on wake: 0 uses pos1x, 1 uses pos2x, and any
 * other value uses pos4x.
 */
using UnityEngine;

public class ResolutionSpecificPlacement : MonoBehaviour 
{
	public Vector3 pos1x;
	public Vector3 pos2x;
	public Vector3 pos4x;
	
	void Awake()
	{
		int scale = ResolutionAdjust.GetScale();
		transform.localPosition = (scale == 0)? pos1x : (scale == 1)? pos2x : pos4x;
	}
}
