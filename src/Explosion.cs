/*
 * Destroys its object once its tk2d animated sprite reports the clip complete.
 */
using UnityEngine;

public class Explosion : MonoBehaviour
{
	public void OnEnable()
	{
		GetComponent<tk2dAnimatedSprite>().animationCompleteDelegate = Done;
	}
	
	public void Done(tk2dAnimatedSprite sprite, int clipid)
	{
		Destroy(gameObject);
	}
}
