/*
 * Runs the challenge summary after a round. It waits for the group intro animation, then runs the
 * three debrief bars one after another, starting each bar when the previous one reports done. At
 * the end it raises done and shows every skip button.
 */
using UnityEngine;

public class ChallengeDebrief : MonoBehaviour 
{
	public ChallengeDebriefBar[] bars;
	public bool done;
	
	/// <summary>
	/// -2 means idle, with the bars refreshed every frame; -1 means waiting on the intro; 0 to 2 is
	/// the active bar; 3 means finished.
	/// </summary>
	int bar = -2;
	
	public void Refresh()
	{
		for (int i = 0; i < 3; ++i) bars[i].Set(Challenge.challengeActive[i]);
	}
	
	public void Begin()
	{
		bar = -1;
		done = false;
		animation.Play("ChallengeGroup_Enabled");
		for (int i = 0; i < 3; i++)
		{ bars[i].ShowSkipButton(false); }
	}
	
	void Next()
	{
		bar += 1;
		bars[bar].Begin();
	}
	
	void Update()
	{
		if (bar == -2)
		{ for (int i = 0; i < 3; ++i) bars[i].Set(Challenge.challengeActive[i]); }
		else
		if (bar == -1)
		{
			if (Jive.IsFinished(animation["ChallengeGroup_Enabled"]))
			Next();
		}
		else
		if (bar >= 0 && bar <= 1)
		{
			if (bars[bar].done)
			Next();
		}
		else
		if (bar == 2)
		{
			if (bars[bar].done)
			{ 
				bar = 3; done = true;
				for (int i = 0; i < 3; i++)
				{ bars[i].ShowSkipButton(true); }
			
			}
		}
	}
	
	void OnEnable()
	{
		print("CHALLENGE DEBRIEF ENABLE");
		transform.Find("ToDoomsLabel").GetComponent<UILabel>().text = "成就 " + Challenge.countChallengeCompleteEver + "/" + Challenge.countChallenges;
	}
}
