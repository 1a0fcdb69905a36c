/*
 * On enable, this asks UpsightContentRequester for the "game_trap_select" content and only logs a
 * message if the call throws.
 */
using UnityEngine;

public class ShopSentinel : MonoBehaviour
{
	void OnEnable()
	{
		try
		{
			string content = "game_trap_select";
			UpsightContentRequester.Go(content);
		}
		catch(System.Exception e)
		{
			Debug.Log("Upsight Manager not found");
		}
	}
}
