/*
 * Shows a label fully opaque, fades it out linearly between startFadeTime and endFadeTime, then
 * deactivates it. Enabling it again restarts the fade.
 */
using UnityEngine;

public class EquipMoreTraps : MonoBehaviour 
{
	public float startFadeTime = 1.0f;
	public float endFadeTime = 2.0f;
	float timer;
	
	void OnEnable()
	{
		timer = 0;
		GetComponent<UILabel>().alpha = 1;
	}
	
	void Update () 
	{
		timer += Time.deltaTime;
		if (timer > startFadeTime)
		GetComponent<UILabel>().alpha = 1-((timer-startFadeTime)/(endFadeTime-startFadeTime));
		
		if (timer > endFadeTime)
		gameObject.SetActive(false);
	}
}
