/*
 * Receives Unity's pause callback; the resume branch holds no statements.
 */
using UnityEngine;

public class ResumeSentinel : MonoBehaviour 
{
	public GameObject iapGroup;

	void OnApplicationPause(bool paused)
	{
		if (!paused)
		{
		} // not paused
	}
}
