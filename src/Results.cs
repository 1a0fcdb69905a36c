/*
 * Drives the end-of-round results screen as a state machine. Enable picks the panel for campaign
 * or endless and for a win, loss or crown, then starts the challenge debrief. Update waits for the
 * debrief to finish, and ContinueButton's Next call shows the results panel. While that panel
 * animates, Update credits each shekel reward once at its set time. The final step shows the next
 * and retry buttons, saves, announces a newly unlocked expert level and sends an ad request.
 */
using UnityEngine;

public class Results : MonoBehaviour 
{
	/// <summary>
	/// Extra shekels, before the doubler multiplier, for a crowned campaign win with the random
	/// trap shelf.
	/// </summary>
	const int randomBonus = 100;
	
	public UISprite banner;
	public GameObject masterLevelUnlocked;
	public ChallengeDebrief challenge;
	public GameObject retryButtonGo;
	public GameObject nextButtonGo;
	public NextButton nextButton;
	public GameObject exitButton;
	public GameObject continueButton;
	public Transform campLose;
	public Transform campWinCrown;
	public Transform campWinNoCrown;
	public Transform endlessWin;
	public Transform endlessLose;
	
	Transform open;
	bool won;
	bool crowned;
	bool crownedFirstTime;
	bool endless;
	/// <summary>
	/// Campaign reward computed in ShowResults and credited later by Update.
	/// </summary>
	int bonus;

	public AudioClip campLoseClip;
	public AudioClip campWinCrownClip;
	public AudioClip campWinNoCrownClip;
	public AudioClip endlessWinClip;
	public AudioClip endlessLoseClip;
	
	public State state = State.wait;
	/// <summary>
	/// Next moves through these states by incrementing, so their declaration order is the screen's
	/// flow.
	/// </summary>
	public enum State
	{ wait, challengeAnim, challenge, resultAnim, result, done, };
	/// <summary>
	/// Reset by Enable and advanced only in resultAnim; reward times are measured from it.
	/// </summary>
	float time;
	
	public float crownRewardTime = 1;
	public float noCrownRewardTime = 1;
	public float endlessNightRewardTime = 1;
	public float endlessCrownRewardTime = 1;
	
	public void Enable(bool won, bool crowned, bool crownedFirstTime, bool endless)
	{
		gameObject.SetActive(true);
		banner.spriteName = won? "gui_header_gamewin" : "gui_header_gamelose";
		banner.MakePixelPerfect();
		challenge.gameObject.SetActive(true);
		challenge.Refresh();
		retryButtonGo.SetActive(false);
		nextButtonGo.SetActive(false);
		exitButton.SetActive(false);
		continueButton.SetActive(false);
		this.won = won;
		this.crowned = crowned;
		this.crownedFirstTime = crownedFirstTime;
		this.endless = endless;
		if (endless)
		{
			if (won) open = endlessWin;
			else 	 open = endlessLose;
		}
		else if (won)
		{
			if (crowned) open = campWinCrown;
			else 		 open = campWinNoCrown;
		}
		else			 open = campLose;
		
		time = 0;
		// Starting from wait makes the following Next land on challengeAnim and start the debrief.
		state = State.wait;	
		Next();
	}
	
	public void Disable()
	{
		masterLevelUnlocked.SetActive(false);
		open.gameObject.SetActive(false);
		gameObject.SetActive(false);
	}
	
	public void ShowResults()
	{
		open.gameObject.SetActive(true);
		open.Find("StageHeaderGroup/Stage_Label").GetComponent<UILabel>().text = endless?
			"night " + (Game.night+1) :
			"stage " + (Game.stage+1);
		
		int kills = Score.now.kills;
		// Shekel multiplier applied to every amount shown here, matching what Update credits.
		int m = Game.shekelDoublerAdjust;
		if (endless)
		{
			open.Find("HerosSlain_Label").GetComponent<UILabel>().text = "击杀英雄：" + kills;
			open.Find("Floor_Label").GetComponent<UILabel>().text = "第 " + Score.now.floors + " 层";
			if (won)
			{
				open.Find("LowGroupWin/NightBonus/NightBonusLabel").GetComponent<UILabel>().text = "第 " + (Game.night+1) + " 夜奖励：";
				open.Find("LowGroupWin/NightBonus/NightBonusCount").GetComponent<UILabel>().text = "+" + SceneMeta.bonusAtNight[Game.stageNight] * m;
				Transform princessBonus = open.Find("LowGroupWin/PrincessBonus");
				princessBonus.gameObject.SetActive(crowned);
				if (crowned)
				{
					open.Find("LowGroupWin/PrincessBonus/PrincessBonusCount").GetComponent<UILabel>().text = "+" + Game.princessBonus * m;
				}
				Audio.Play(endlessWinClip);
			}
			else
				Audio.Play(endlessLoseClip);
		}
		else if (won)
		{
			open.Find("HerosSlainNumber_Label").GetComponent<UILabel>().text = "" + kills;
			if (crowned)
			{
				open.Find("LowGroupWin/LowGroupWin_AnimGRP/RandomGroup").gameObject.SetActive(Jive.trapShelf.random);
			}
			UILabel challengeLabel = open.Find("LowGroupWin/LowGroupWin_AnimGRP/CrownBonusAmount").GetComponent<UILabel>();
			// Example: a night bonus of 50, a crowned win and a multiplier of 2 give 50×2×2 = 200
			// on the label. With the random shelf, another 100×2 makes bonus 400, and that is what
			// Update credits.
			bonus = SceneMeta.bonusAtNight[Game.stageNight];
			bonus *= crowned? 2 : 1;
			bonus = bonus * m;
			challengeLabel.text = "+" + bonus;
			bonus += crowned && Jive.trapShelf.random? randomBonus * m : 0;
			
			if (crowned)
			{
				UILabel randomLabel = open.Find("LowGroupWin/LowGroupWin_AnimGRP/RandomGroup/RandomBonusAmount").gameObject.GetComponent<UILabel>();
				randomLabel.text = "+" + randomBonus * m;
			}
			Audio.Play(crowned? campWinCrownClip : campWinNoCrownClip);
		}
		else
		{
			Audio.Play(campLoseClip);
		}
		exitButton.SetActive(true);
		
		// position reset
		Vector3 lp = open.localPosition;
		lp.x = 0;
		open.localPosition = lp;
	}
	
	public void Next()
	{
		// Each call advances one state; after Enable, only ContinueButton and Update call it.
		state += 1;
		switch (state)
		{
		case State.challengeAnim:
			challenge.Begin();
			break;
		case State.challenge:
			continueButton.SetActive(true);
			break;
		case State.resultAnim:
			continueButton.SetActive(false);
			challenge.gameObject.SetActive(false);
			ShowResults();
			break;
		case State.result:
			nextButtonGo.SetActive(true);
			if (!won)	nextButton.Lost();
			else Challenge.ReportChapterUnlocked();
			Persistent.Save();
			if (crownedFirstTime && SceneMeta.ExpertLevelUnlocked() && !endless)
			{
				masterLevelUnlocked.SetActive(false);
				// Switching it off and then on replays its activation effect.
				masterLevelUnlocked.SetActive(true);
				Audio.Play(Audio.audioIns.achievement);
			}
			// The campaign always offers retry; endless offers it only after a loss on a night
			// other than the first.
			if ((!endless || !won) && (!endless || Game.night != 0)) retryButtonGo.SetActive(true);
			
			// Ad errors are caught and logged so they do not interrupt the results flow.
			try
			{
			ShowAds();
			}
			catch(System.Exception)
			{
			Debug.Log("Exception on Kontagent @ Results.ShowAds()");
			}
			break;
		}
	}
	
	void Update()
	{
		switch (state)
		{
		case State.challengeAnim:
			if (challenge.done)
			Next();
			break;
		case State.resultAnim:
			int dm = Game.shekelDoublerAdjust;
			if (won)
			{
				if (endless)
				{
					// Each reward is credited only on the frame where time crosses its threshold,
					// so it is paid once.
					if (time < endlessNightRewardTime && 
					    time + Time.deltaTime >= endlessNightRewardTime)
					{
						// Same amount that the night-bonus label shows.
						Game.shekels = globalData.Encryptnum(globalData.Decryptionnum(Game.shekels) + SceneMeta.bonusAtNight[Game.stageNight] * dm);
					}
					if (crowned && time < endlessCrownRewardTime && 
					    time + Time.deltaTime >= endlessCrownRewardTime)
					{
						Game.shekels = globalData.Encryptnum(globalData.Decryptionnum(Game.shekels) + Game.princessBonus * dm);
					}
				}
				else
				{
					if (crowned)
					{
						if (time < crownRewardTime && 
					    	time + Time.deltaTime >= crownRewardTime)
						{
							Game.shekels = globalData.Encryptnum(globalData.Decryptionnum(Game.shekels) + bonus);
						}
					}
					else
					{
						if (time < noCrownRewardTime && 
					    	time + Time.deltaTime >= noCrownRewardTime)
						{
							Game.shekels = globalData.Encryptnum(globalData.Decryptionnum(Game.shekels) + bonus);
						}
					}
				}
			}
			time += Time.deltaTime;
			// Moves to result only after every animation under the open panel has ended.
			if (Jive.AllAnimationsFinished(open))
			Next();
			break;
		}
	}

	/// <summary>
	/// Tracks win and failure streaks in PlayerPrefs and sends an ad-content request named after
	/// the outcome.
	/// </summary>
	private void ShowAds()
	{
   		if(won)
		{
			try
			{	// Play Upsight CPI Ad on Success
				UpsightContentRequester.Go("game_gameover_success");
			}
			catch (System.Exception)
			{
				Debug.Log("Upsight Manager not found");
			}
 
			// Reset game over failure count
			PlayerPrefs.SetInt("Game_Results_Failure_Count", 0);
			int wins = PlayerPrefs.GetInt("Game_Results_Won_Count");
			PlayerPrefs.SetInt("Game_Results_Won_Count", (wins + 1));
		}
		else
		{
	    	// First of all, we need to check how many fails the player has already
	    	int failures = PlayerPrefs.GetInt("Game_Results_Failure_Count");
	    	PlayerPrefs.SetInt("Game_Results_Failure_Count", (failures + 1));
	    	// So, depending on the amount of times, we show a different ad.
	    	if(failures >= 3)
			{
				try
				{	// Play Upsight CPI Ad on Three+ Failures
					UpsightContentRequester.Go("game_gameover_failure_multiple");
				}
				catch (System.Exception)
				{
					Debug.Log("Upsight Manager not found");
				}
			}
			else
			{
				try
				{	// Play Upsight CPI Ad on Failure
					UpsightContentRequester.Go("game_gameover_failure");
				}
				catch (System.Exception)
				{
					Debug.Log("Upsight Manager not found");
				}
			}
		}
	}
}
