/*
 * Advances the results screen to its next state on click.
 */
using UnityEngine;

public class ContinueButton : MonoBehaviour 
{
	public Results results;
	
	void OnClick()
	{
		results.Next();
	}
}
