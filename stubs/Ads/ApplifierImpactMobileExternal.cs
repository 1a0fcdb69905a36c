// Stand-in for the Applifier Impact plugin's logging helper.
using UnityEngine;

public static class ApplifierImpactMobileExternal
{
	public static void Log(string message)
	{
		Debug.Log("ApplifierImpact: " + message);
	}
}
