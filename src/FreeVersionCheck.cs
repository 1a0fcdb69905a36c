/*
 * On Awake, activates the object if hideWhenFree is set, then deactivates it if showWhenFree is
 * set, so the second flag wins.
 */
using UnityEngine;

public class FreeVersionCheck : MonoBehaviour
{
	public bool hideWhenFree;
	public bool showWhenFree;
	public bool scaleHide;

	void Awake()
	{
		if(hideWhenFree)
		{
			gameObject.SetActive(true);
		}
		
		if(showWhenFree)
		{
			gameObject.SetActive(false);
		}
	}

	void LateUpdate()
	{

	}
}
