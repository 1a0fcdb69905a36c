/*
 * Advances each enabled clip by the share of real time that timeScale removes. At timeScale 0
 * clips run at full speed, and at 0.5 they get the missing half.
 */
using UnityEngine;

public class ForceAnimate : MonoBehaviour
{
	float timeStart;
	float timeLast;

	void OnEnable()
	{
		timeStart = Time.realtimeSinceStartup;
		timeLast = timeStart;
	}

	void Update()
	{
		float tc = Time.realtimeSinceStartup;
		float td = (tc - timeLast) * (1 - Time.timeScale);
		
		timeLast = tc;
		foreach(AnimationState state in animation)
		{
			if(state.enabled)
			{
				state.time = state.time + td;
			}
		}
	}
}
