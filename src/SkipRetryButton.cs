/*
 * Spends 5 evilness to skip the current stage or retry the current night, then restarts the game
 * scene. If there is not enough evilness, a skip offers the skip purchase instead, and a retry
 * does nothing.
 */
using UnityEngine;

public class SkipRetryButton : MonoBehaviour 
{
	const int cost = 5;
	
	public Results results;
	public Wipe wipe;
	public SecondConfirm secondConfirm;
	public bool skip = true;
	
	public void OnClick()
	{
		if (cost <= globalData.Decryptionnum(Game.evilness))
		{
			results.Disable();
			
			Game.evilness = globalData.Encryptnum(globalData.Decryptionnum(Game.evilness)-cost);
			
			try
			{
				if (skip)
				{
					SceneMeta.completed[Game.stage] = true;
					// Save runs after the completed flag and the deduction are set but before the
					// stage index advances.
					Persistent.Save();
					Game.stage += 1;
					wipe.RestartGameScene();
				}
				else 
				{
					Persistent.Save();
					Game.nightRetry = Game.night;
					Score.now.floors -= Game.floorsPlayable;
					wipe.RestartGameScene();
				}
			}
			catch(System.Exception)
			{
			Debug.Log("Exception on Kontagent @ SkipRetryButton.OnClick()");
			}
		}
		else
		{
			if (skip)
			{
				// A setting of the string "false" buys directly without showing the confirmation
				// dialog.
				if (globalData.secondConfirm == "false")
				IAP.PurchaseProduct("iappack6");
				else
				secondConfirm.ShowOn("iappack6");
			}
		}
	}
}
