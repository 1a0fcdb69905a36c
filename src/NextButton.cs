/*
 * Handles the results-screen next button. After a win it opens the shop, in endless mode it
 * reloads the game scene, and otherwise it acts as the paid stage skip through SkipRetryButton.
 */
using UnityEngine;

public class NextButton : MonoBehaviour 
{
	public UISprite loseIcon;
	public UISprite winIcon;
	public Results results;
	public Wipe wipe;
	public GameObject skipStageGroup;
	
	public SkipRetryButton skipRetryButton;
		
	public void Lost()
	{
		winIcon.enabled = false;
		if (Game.endless)	loseIcon.enabled = true;
		else
		{
			skipStageGroup.SetActive(true);
			// In the campaign, the whole button group is hidden when the current or next stage is
			// expert or the next stage is already unlocked.
			if (isExpert || !SceneMeta.StageLocked(Game.stage+1))
			transform.parent.gameObject.SetActive(false);
		}
	}
	
	void OnClick()
	{
		if (winIcon.enabled)
		{
			results.Disable();
			Game.game.ToShop();
		}
		else if (Game.endless) 	wipe.WipeTo("Game");
		else					skipRetryButton.OnClick();
		
		Audio.Play(Audio.audioIns.selectChapter);
	}
	
	bool isExpert
	{
		get
		{
			return !Game.endless && (SceneMeta.IsExpert(Game.stage) || SceneMeta.IsExpert(Game.stage+1));
		}
	}
}
