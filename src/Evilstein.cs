/*
 * Drives a villain figure by playing the same-indexed clip on three Animation components at once:
 * the figure, the desk and the desk glow. Clips are switched through their weights and enabled
 * flags. Update steps a small state machine that chains yells into an endless mix of fist smashes
 * and pounds, button presses back to idle, and the lever clip into the game's start call. While
 * the lever clip plays, Play refuses every other state.
 */
using UnityEngine;

public class Evilstein : MonoBehaviour
{
	const int countAnims = 21;
	const float laughChance = .06f;
	
	public enum State
	{
		idle,
		idleLaugh,
		shock,
		yell1,
		yell2,
		yell3,
		fistSmash,
		fistPound,
		relax,
		lever, // starting state for game - press button to kick game off
		button1,
		button2,
		button3,
		talk,
		talkShocked,
		evilLaugh1,
		evilLaugh2,
		happyWin1,
		happyWin2,
		happyWin3,
		trapShelfButtonPush,
	}

	AnimationState[] anims1 = new AnimationState[countAnims];
	AnimationState[] anims2 = new AnimationState[countAnims];
	AnimationState[] anims3 = new AnimationState[countAnims];

	public State state;

	public Animation evilstein;
	public Animation desk;
	public Animation deskGlow;
	public GameObject redFlash;

	int Index(State state) { return (int)state; }

	/// <summary>
	/// Each Animation must list its clips in the same order as State, so clip i matches state i.
	/// The arrays hold countAnims (21) entries.
	/// </summary>
	void InitSub(Animation animation, AnimationState[] anims)
	{
		int i = 0;
		foreach(AnimationState animState in animation)
		{
			anims[i] = animState;
			animState.weight = 0;
			++i;
		}
	}

	void OnEnable()
	{
		InitSub(evilstein, anims1);
		InitSub(desk, anims2);
		InitSub(deskGlow, anims3);
		
		Play(State.idle);
	}

	public void PlayContinuous(State stateNew)
	{
		if(stateNew != state)
			Play(stateNew);
	}

	void SetWeight(int i, float v)
	{
		anims1[i].weight = v;
		anims2[i].weight = v;
		anims3[i].weight = v;
	}

	void SetEnable(int i, bool e)
	{
		anims1[i].enabled = e;
		anims2[i].enabled = e;
		anims3[i].enabled = e;
	}

	void SetTime(int i, float v)
	{
		anims1[i].time = v;
		anims2[i].time = v;
		anims3[i].time = v;
	}

	public void Play(State stateNew)
	{
		// Keeps the lever clip from being cut off before it finishes, so Update's lever case gets
		// to call LeverPulled.
		if(state == State.lever && !finished)
			return;

		int stateOld = (int)state;
		SetWeight(stateOld, 0);
		SetEnable(stateOld, false);
		
		int stateNewI = (int)stateNew;
		SetWeight(stateNewI, 1);
		SetEnable(stateNewI, true);
		SetTime(stateNewI, 0);

		// state still holds the outgoing state here. The red flash turns off only when moving from
		// an angry state to a calm one.
		if(IsAngry(state) && !IsAngry(stateNew))
			redFlash.SetActive(false);

		state = stateNew;
	}

	/// <summary>
	/// Idle counts as finished at once.
	/// </summary>
	public bool finished { get { return state == State.idle || Jive.IsFinished(anims1[(int)state]); } }
	bool IsAngry(State state)
	{
		return state == State.yell1 || state == State.yell2 || state == State.yell3 || state == State.fistSmash || state == State.fistPound;
	}
	
	void Update()
	{
		switch(state)
		{
		case State.idle :
			// Scaling by deltaTime makes the chance roughly per second. At 0.06 per second and 60
			// frames a second, each frame has about a 0.001 chance.
			if(Game.game && Game.game.state == Game.State.playing && Random.value < laughChance * Time.deltaTime)
				Play(State.idleLaugh);
			break;
		case State.idleLaugh :
			if(finished)
				Idle();
			break;
		case State.shock :
			if(finished)
				Idle();
			break;
		case State.yell1 :
			if(finished)
				Play(State.yell2);
			break;
		case State.yell2 :
			if(finished)
				Play(State.yell3);
			break;
		case State.yell3 :
			if(finished)
				Play(State.fistSmash);
			break;
		case State.fistSmash :
			if(finished)
				Play(Random.value < .5f ? State.fistSmash : State.fistPound);
			break;
		case State.fistPound :
			if(finished)
				Play(Random.value < .5f ? State.fistSmash : State.fistPound);
			break;
		case State.lever :
			if(finished)
			{
				Game.game.LeverPulled();
				Idle();
			}
			break;
		case State.button1 :
			if(finished)
				Play(State.button2);
			break;
		case State.button2 :
			if(finished)
				Play(State.button3);
			break;
		case State.button3 :
			if(finished)
				Idle();
			break;
		case State.evilLaugh1 :
			if(finished)
			{
				// Stays on the first laugh while the game is still in laughStart.
				if(!Game.game || Game.game.state != Game.State.laughStart)
					Play(State.evilLaugh2);
			}
			break;
		case State.evilLaugh2 :
			if(finished)
			{
				// Stays on the second laugh while floors are being added.
				if(!Game.game || Game.game.state != Game.State.addingFloors)
					Idle();
			}
			break;
		case State.happyWin1 :
			if(finished)
				Play(State.happyWin2);
			break;		
		case State.trapShelfButtonPush :
			if(finished)
				Play(State.idle);
			break;		
		}
	}

	public void PullLever()
	{
		Play(State.lever);
	}

	public void Idle()
	{
		Play(State.idle);
	}

	public void OnPrincessPickedUp()
	{
		Play(State.yell1);
		redFlash.SetActive(true);
	}
	public void OnPrincessReturned()
	{
		if(IsAngry(state))
		{
			Play(State.idle);
		}
	}

	public bool TimePassed(float time)
	{
		return anims1[(int)state].time > time;
	}
}
