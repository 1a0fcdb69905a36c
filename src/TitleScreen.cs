/*
 * Runs the title menu as a small state machine. Start sets up the camera and music and may jump
 * straight to chapter or stage select. ToChapterSelect plays the transition clips, and Update
 * finishes it once the castle reaches its idle clip. ToScene wipes to the loading screen for a
 * chosen stage, and static flags set before this scene loads let a returning game skip the title
 * animations.
 */
using UnityEngine;

public class TitleScreen : MonoBehaviour {
	public enum State {main, toChapterSelect, chapterSelect, stageSelect, wipeToLoading, loading, toMain, mainLoading}
	public State state;
	public AudioClip menuMusic;
	
	public Animation panel;
	public Animation extrasBtn;
	public GameObject googleSignIn;
	public GameObject UniSDKManagerBtn;
	public GameObject tint;
	public Animation titleScreen_TitleText;
	public Camera castleCam;
	
	
	public GameObject chapterSelect;
	public GameObject chapterSelectGroup;
	public GameObject touchCollector;
	
	//chapter 01
	public Animation BG_Mnt_mesh;
	public Animation Mnt_mesh;
	public Animation Moon_Master_jnt;
	public Animation stars_mesh;
	public Animation TS_MASTER_jnt;
	public Animation text_master_jnt;
	
	public Animation titleScreen_chapter_01_castle;
	public Animation StartBtn;
	public Animation bridge;
	public Animation bridge2;
	
	public Wipe wipe;
	
	/// <summary>
	/// When set before this scene starts, Start opens stage select and then clears the flag.
	/// </summary>
	public static bool toStageSelectImmediate;
	/// <summary>
	/// Static, so the launch event and load-time measurement happen once per process, not on every
	/// return to the title.
	/// </summary>
	static bool launched;
	/// <summary>
	/// Scene number to return to, or -1 for a normal title start.
	/// </summary>
	public static int toChapterSelectImmediate = -1;
	
	void Start () {
		int time = 0;
		try
		{
		}
		catch (System.Exception ex)
		{
			Debug.Log("Exception on social login in TitleScreen: " + ex);
		}
		if (ResolutionAdjust.isPad)
		{
		}
		else
		{
			// Non-pad screens get a smaller orthographic size, with the camera raised to y 2.1.
			castleCam.orthographicSize = 1.37f;
			
			// shift the menu cam down by the difference in the orthographic size
			Vector3 pos = castleCam.transform.position;
			pos.y = 2.1f;
			castleCam.transform.position = pos;
		}
		
		Audio.PlayMusic(menuMusic);
		Audio.Play(Audio.audioIns.titleScreenIntro);
		
		if (!launched) {
			try {
				UpsightContentRequester.Go("game_launch");
			} catch (System.Exception) {
				Debug.Log("Upsight Manager not found");
			}
			
			launched = true;
			time = (int)(Time.time - PlayerPrefs.GetFloat ("Game_Load_Start_Time"));
		}
		
		// Resets the time scale in case it was changed before this scene loaded.
		Time.timeScale = 1;
		
		// A scene at the end of a chapter is replaced by the first scene of the next one. If
		// GetChapter gives 0, the value becomes 15.
		if (SceneMeta.IsEndOfChapter(toChapterSelectImmediate))
			toChapterSelectImmediate = (SceneMeta.GetChapter(toChapterSelectImmediate) + 1) * 15;
		Debug.Log(" toChapterSelectImmediate " +  toChapterSelectImmediate);
		if (toChapterSelectImmediate != -1) {
			ToChapterSelectImmediate();
		}
		// Runs after the chapter select setup, so stage select opens on top of it.
		if (toStageSelectImmediate) {
			ChapterSelect.StageSelect();
			toStageSelectImmediate = false;
		}
	}
	
	void OnEnable() {
	}
	void OnDisable() {
		
	}
	public void ToChapterSelect() {
		panel.Stop();
		// Update watches for this state and calls ToChapterSelectFinal once the castle's idle clip
		// becomes enabled.
		state = State.toChapterSelect;
		
		// Stopping first lets the enable clip start from its beginning.
		titleScreen_chapter_01_castle.Stop();
		
		/* full size chapter1 */
		BG_Mnt_mesh.Play("Chapter_01_enable_BGmnt");
		Mnt_mesh.Play("Chapter_01_enable_mnt");
		Moon_Master_jnt.Play("Chapter_01_enable_moon");
		stars_mesh.Play("Chapter_01_enable_stars");
		TS_MASTER_jnt.Play("Chapter_01_enable_knightPathFire");
		text_master_jnt.Play("chapter_01_enable_titleText");
		
		titleScreen_chapter_01_castle.Play("enable");
		StartBtn.Play("Chapter_01_enable_startBtn");
		
		bridge.gameObject.SetActive(true);
		bridge.Play("enable");

		bridge2.gameObject.SetActive(true);
		bridge2.Play("enable");
		
		extrasBtn.Play("Chapter_01_enable_extrasBtn");
		
		if (googleSignIn != null) {
			googleSignIn.SetActive(false);
		}
		Challenge.ReportChapterUnlocked();
	
		try
		{
			UpsightContentRequester.Go("game_chapter_select");
		}
		catch (System.Exception)
		{
			Debug.Log("Upsight Manager not found");
		}
		
		
	}
	/// <summary>
	/// Skips the wait in Update by calling ToChapterSelectFinal directly. It then passes every clip
	/// started by ToChapterSelect, plus the title text parent's intro clip, to
	/// Jive.PlayAnimationEnd.
	/// </summary>
	void ToChapterSelectImmediate() {
		ToChapterSelect();
		ToChapterSelectFinal();
		
		Jive.PlayAnimationEnd(BG_Mnt_mesh, "Chapter_01_enable_BGmnt");
		Jive.PlayAnimationEnd(Mnt_mesh, "Chapter_01_enable_mnt");
		Jive.PlayAnimationEnd(Moon_Master_jnt, "Chapter_01_enable_moon");
		Jive.PlayAnimationEnd(stars_mesh, "Chapter_01_enable_stars");
		Jive.PlayAnimationEnd(TS_MASTER_jnt, "Chapter_01_enable_knightPathFire");
		Jive.PlayAnimationEnd(text_master_jnt, "chapter_01_enable_titleText");
		Jive.PlayAnimationEnd(text_master_jnt.transform.parent.animation, "title text intro");
		
		Jive.PlayAnimationEnd(titleScreen_chapter_01_castle, "enable");
		Jive.PlayAnimationEnd(StartBtn, "Chapter_01_enable_startBtn");
		
		Jive.PlayAnimationEnd(bridge, "enable");
		Jive.PlayAnimationEnd(bridge2, "enable");
		
		Jive.PlayAnimationEnd(extrasBtn, "Chapter_01_enable_extrasBtn");
		
		if (googleSignIn != null) {
			googleSignIn.SetActive(false);
		}
		chapterSelect.GetComponent<ChapterSelect>().FocusOnImmediate(SceneMeta.GetChapter(toChapterSelectImmediate));
		// Cleared only after FocusOnImmediate, which still needs the scene number to pick the
		// chapter.
		toChapterSelectImmediate = -1;
	}
	public void ToExtras() {
		extrasBtn.Play ("ExtraBtn_SelectedState");
		panel.Play("ExtraBtn_Anim"); //title screen container animation
		tint.gameObject.SetActive(true);
		titleScreen_TitleText.Play("title text to extras");
		if (googleSignIn != null) {
			googleSignIn.SetActive(false);
		}
	}
	public void FromExtras() {
		panel.Play("ExtraBtn_Exit");
		tint.animation.Play("DarkBackTintOut");
		titleScreen_TitleText.Play("title text intro");
		if (googleSignIn != null) {
			googleSignIn.SetActive(true);
		}
	}
	
	public void ToMain() {
		wipe.WipeTo("TitleScreen");
	}
	public void ToScene(int scene) {
		// Leaves the states Update reacts to while the wipe runs.
		state = State.wipeToLoading;
		Game.stage = scene;
		LoadingScreen.targetSceneName = "Game";
		wipe.WipeTo("LoadingScreen");
	}
	
	void ToChapterSelectFinal() {
		state = State.chapterSelect;
		
		touchCollector.SetActive(true);
		chapterSelect.SetActive(true);
		chapterSelectGroup.SetActive(true);
	}
	
	void Update() {
		if (state == State.main) {
			
		}
		else if (state == State.toChapterSelect) {
			if (titleScreen_chapter_01_castle["idle"].enabled){
				ToChapterSelectFinal();
			}
		}
				
		else if (state == State.stageSelect) {
			
		}
	}
}
