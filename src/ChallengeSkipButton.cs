/*
 * Skips a bar's challenge for 500 shekels by deducting the decoded balance and saving. If there
 * are too few shekels, it shows the shekels popup instead.
 */
using UnityEngine;

public class ChallengeSkipButton : MonoBehaviour 
{
	const int cost = 500;
	public ChallengeDebriefBar bar;
	public Popup popup;
	
	void OnClick()
	{
		if (cost <= globalData.Decryptionnum(Game.shekels))
		{
			bar.Skip();
			Game.shekels = globalData.Encryptnum(globalData.Decryptionnum(Game.shekels)-cost);
			Persistent.Save();
		}
		else popup.ShowOn(Popup.Show.shekels, false);
	}
}
