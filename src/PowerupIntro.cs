/*
 * While enabled, freezes time, blocks input and disables camera and picking; disabling restores
 * all three.
 */
using UnityEngine;

public class PowerupIntro : MonoBehaviour 
{
	public GameObject blocker;
	
	void OnEnable()
	{
		blocker.SetActive(true);
		Time.timeScale = 0;
		Control.control.cameraAndPickingEnabled = false;
	}
	
	void OnDisable()
	{
		blocker.SetActive(false);
		Time.timeScale = 1;
		Control.control.cameraAndPickingEnabled = true;
	}
}
