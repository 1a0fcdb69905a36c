/*
 * Forwards a click to target as an OnClickNoAudio message.
 */
using UnityEngine;

public class RouteClick : MonoBehaviour 
{
	public GameObject target;
	public bool noAudioMessage = true;
	
	void OnClick()
	{
		target.SendMessage("OnClickNoAudio");
	}
}
