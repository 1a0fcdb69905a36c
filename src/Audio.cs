/*
 * Plays the game's sound effects and music through two AudioSources kept in static fields, so any
 * code can call the static methods once Awake has stored this instance and found the music source.
 * One-shot effects go through Play, which honours soundOn. Music goes through PlayMusic and the
 * musicOn property, which start or stop the music source. Character sounds are picked at random
 * from per-type clip arrays in CharacterAudioSub, and Update counts down a single pending delayed
 * clip.
 */
using UnityEngine;

// Just to organize audio data.
public class CharacterAudioSub : MonoBehaviour
{
	public AudioClip[] jumps;
	/// <summary>
	/// HasClips only checks length, so a one-element array passes it even when its slot holds no
	/// clip.
	/// </summary>
	public AudioClip[] deaths = new AudioClip[1];
	public AudioClip[] hits = new AudioClip[1];
	public AudioClip[] attacks = new AudioClip[1];
	public AudioClip[] specials;
}

public class Audio : MonoBehaviour {

	public static Audio audioIns;
	static AudioSource audioSource;
	static AudioSource musicSource; // Would prefer it if this were different, but didn't want to bother fixing all the references.
	/// <summary>
	/// Indexed by (int)Character.Type, so there must be one entry for each type value, in enum
	/// order.
	/// </summary>
	public CharacterAudioSub[] characterSubs;
	
	// Environment
	public AudioClip[] trollHits;
	public AudioClip[] minionAttacks;
	public AudioClip minionDeath;
	public AudioClip minionHeal;
	public AudioClip massiveMinionCharge;
	public AudioClip massiveMinionDeath;
	public AudioClip massiveMinionWall;
	public AudioClip bombMinionExplode;
	public AudioClip lifeGuardRevived;
	public AudioClip lifeGuardCpr;
	public AudioClip marineThrow;
	public AudioClip trapDestroyed;
	
	// UI Sounds
	public AudioClip shelfSelect;
	public AudioClip cantAfford;
	public AudioClip flip;
	public AudioClip trashOpen;
	public AudioClip trashClose;
	public AudioClip heroNotify;
	public AudioClip princessRecapture;
	public AudioClip trapAttackedNotify;
	public AudioClip equip;
	public AudioClip unequip;
	public AudioClip category;
	public AudioClip scroll;
	public AudioClip trapUnlocked;
	public AudioClip trapUpgraded;
	public AudioClip shopNext;
	public AudioClip iapPurchased;
	public AudioClip forward;
	public AudioClip titleScreenIntro;
	public AudioClip titleScreenPlay;
	public AudioClip toChapterSelect;
	public AudioClip selectChapter;
	public AudioClip selectStage;
	public AudioClip night1Intro;
	public AudioClip night2Intro;
	public AudioClip shopIntro;
	public AudioClip win;
	public AudioClip lose;
	public AudioClip doomShekel;
	public AudioClip screamPickup;
	public AudioClip powerup;
	public AudioClip floorAdded;
	public AudioClip siegeLadderLand;
	public AudioClip princessSeized;
	public AudioClip finalWave;
	public AudioClip siegeDrill;
	public AudioClip evilsteinDrill;
	public AudioClip evilsteinDrillMultiple;
	public AudioClip challenge;
	public AudioClip achievement;
	public AudioClip doorExplode;
	public AudioClip siegeTowerExplode;
	public AudioClip challengeDebrief;
	public AudioClip rewardFly;
	public AudioClip rewardDone;
	public AudioClip princessScream;
	
	public AudioClip criticalHit;
	
	// Elements
	public AudioClip freeze;
	public AudioClip fire;
	public AudioClip poison;
	public AudioClip shock;
	
	/// <summary>
	/// Only one delayed clip can be pending at a time; delay is its remaining time in seconds.
	/// </summary>
	AudioClip delayedClip;
	float delay = -1;
	public static bool soundOn = true;
	static bool musicOnInternal = true;
	/// <summary>
	/// Play or Stop runs only when the value actually changes, so setting the same value again
	/// leaves the music source as it is.
	/// </summary>
	public static bool musicOn { get { return musicOnInternal; } set {
			// If we're turning it on/off, start/stop playing it.
			if ( value != musicOnInternal  )
			{
				if ( value )
					musicSource.Play();
				else
					musicSource.Stop();
			}
				
			musicOnInternal = value;
		} }

	// Use this for initialization
	void Awake () {
		audioIns = this;
		audioSource = GetComponent<AudioSource>();
		// The music source is looked up by name, so the child object must be called MusicSource.
		musicSource = transform.Find("MusicSource").GetComponent<AudioSource>();
		// A missing key reads as 1, so sound and music start on, as the toggles show them.
		soundOn = PlayerPrefs.GetInt("sound", 1) == 1 ? true : false;
		musicOn = PlayerPrefs.GetInt("music", 1) == 1 ? true : false;
	}
	
	public static void Play(AudioClip clip)
	{
		if ( soundOn )
			audioSource.PlayOneShot(clip);
	}
	
	public static void PlayDelayed(AudioClip clip, float delay)
	{
		// A second call before the first clip plays replaces both the clip and the remaining
		// delay, so the first clip is never heard.
		audioIns.delayedClip = clip;
		audioIns.delay = delay;
	}
	
	void Update()
	{
		if ( delayedClip )
		{
			// Example: PlayDelayed(clip, 0.5) at 60 frames per second counts down for about 30
			// frames before Play runs, and Play checks soundOn only at that moment.
			delay -= Time.deltaTime;
			if ( delay <= 0 )
			{
				Play(delayedClip);
				delayedClip = null;
			}
		}
	}
	
	public static void PlayMusic (AudioClip clip)
	{
		// Passing the clip that is already assigned does nothing, so music that is playing is not
		// restarted from the beginning.
		if ( musicSource.clip != clip )
		{
			musicSource.clip = clip;
			PlayMusic();
		}
		
		// Just don't switch clips
	}
	
	public static void PlayMusic()
	{
		if ( musicOn )
			musicSource.Play();
	}
	
	private static bool HasClips(AudioClip[] clips)
	{
		return clips != null && clips.Length > 0;
	}
	
	public static void PlayCharacterHit(Character.Type type)
	{
		// Checking first lets a character type with no clips of this kind stay silent.
		if ( HasClips(audioIns.characterSubs[(int)type].hits) )
			Play(audioIns.characterSubs[(int)type].hits.SelectRandomly());
	}
	
	public static void PlayCharacterDie(Character.Type type)
	{	
		if ( HasClips(audioIns.characterSubs[(int)type].deaths) )
			Play(audioIns.characterSubs[(int)type].deaths.SelectRandomly());
	}
	
	public static void PlayCharacterAttack(Character.Type type)
	{	
		if ( HasClips(audioIns.characterSubs[(int)type].attacks) )
			Play(audioIns.characterSubs[(int)type].attacks.SelectRandomly());
	}
	
	public static void PlayCharacterJump(Character.Type type)
	{
		if ( HasClips(audioIns.characterSubs[(int)type].jumps) )
			Play(audioIns.characterSubs[(int)type].jumps.SelectRandomly());
	}
	
	public static void PlayMinionAttack()
	{
		Play(audioIns.minionAttacks.SelectRandomly());
	}
	
	public static void PlayTrollHit()
	{
		Play(audioIns.trollHits.SelectRandomly());
	}
}
