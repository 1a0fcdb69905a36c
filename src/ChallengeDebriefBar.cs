/*
 * Shows one active challenge and, once that challenge is complete, replaces it with a new one: an
 * outro, a reward that flies off, then an intro. Begin picks the replacement and starts the outro.
 * Update then moves through dismiss, newChallenge and done as each animation finishes, and
 * ChallengeDebrief polls done.
 */
using UnityEngine;

public class ChallengeDebriefBar : MonoBehaviour 
{
	const float timeFly = .2f;
	
	public int c;
	public UILabel descr;
	public UISprite icon;
	public UISprite check;
	public UISprite check2;
	public GameObject skipButton;
	
	float time = -1;
	State state = State.done;
	
	enum State
	{
		dismiss, newChallenge, done,
	}
	
	public void ShowSkipButton(bool show)
	{
		skipButton.SetActive(show);
	}
	
	public bool done { get { return state == State.done; } }
	
	public void Set(int c)
	{
		this.c = c;
		Challenge.ChalView view = Challenge.challengeView[c];
		descr.text = view.description;
		icon.spriteName = view.icon;
		check.enabled = Challenge.challengeComplete[c];
		check2.enabled = check.enabled;
	}
	
	/// <summary>
	/// Forcing completion makes Begin take the dismissal path, so this challenge is replaced.
	/// </summary>
	public void Skip()
	{
		skipButton.SetActive(false);
		Challenge.ForceComplete(c);
		Begin();
	}
	
	public void Begin()
	{
		state = State.done;
		if (Challenge.challengeComplete[c])
		{
			// c now holds the new challenge, but the labels keep showing the old one until the
			// outro ends and Set(c) runs.
			c = Challenge.ObtainNewChallenge(c);
			animation.Play("ChallengeBar_Outro");
			Audio.Play(Audio.audioIns.challengeDebrief);
			state = State.dismiss;
			time = 0;
		}
	}
	
	void Update()
	{
		float timeOld = time;
		time += Time.deltaTime;
		
		switch (state)
		{
		case State.dismiss:
			// Fires only on the one frame that crosses 0.2 s after Begin reset time to 0, so each
			// dismissal spawns one reward.
			if (timeOld < timeFly && time >= timeFly)
			{
				Transform label = transform.Find("EvilnessLabel");
				Transform reward = Instantiate(Protos.evilnessReward) as Transform;
				reward.parent = Jive.ingameRoot;
				reward.localPosition = label.localPosition;
				// Keeps the label's height and moves z to 0 before the reward is reparented to the
				// fly-to target, whose origin it then travels toward.
				reward.position = new Vector3(reward.position.x, label.position.y, 0);
				reward.localScale = Protos.evilnessReward.localScale;
				reward.parent = GameObject.FindGameObjectWithTag("TRPickupsFlyTo").transform;
				reward.GetComponent<EvilnessReward>().Fly();
			}
			if (Jive.IsFinished(animation["ChallengeBar_Outro"]))
			{
				Set(c);
				animation.Play("ChallengeBar_Intro");
				state = State.newChallenge;
			}
			break;
		case State.newChallenge:
			if (Jive.IsFinished(animation["ChallengeBar_Intro"]))
			state = State.done;
			break;
		}
	}
}
