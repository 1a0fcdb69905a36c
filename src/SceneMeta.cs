using UnityEngine;

/// <summary>
/// Stages and progress. Stages 0-59 are four chapters of 15 (chapter 3 is the beach), and the
/// last three stages of each chapter are expert stages; stage 60 is endless, shown as chapter 4.
/// A stage and its night add up to a stage-night (0-69), the index of the per-night data below.
///
/// Locks: chapter 0 is always open; a later chapter opens at crownsNeededPerChapter crowns in
/// all, or once its first stage has been completed. In an open chapter its first stage is open,
/// each later stage opens when the one before it is completed, and an expert stage opens at
/// CrownsNeededForExpertLevel crowns in its chapter. A completed stage is never locked.
///
/// As the Game scene's component it holds the per-night data: the floors a night starts and ends
/// with, the screams it starts with, and its spawn controller.
/// </summary>
public class SceneMeta : MonoBehaviour {
	const int stagesPerChapter = 15;
	const int countStages = 60;
	const int endlessStage = 60;
	const int firstExpertInChapter = 12;
	static readonly int[] crownsNeededPerExpertLevel = {8, 10, 12};
	
	public static bool[] completed = new bool[countStages + 1];
	public static bool[] crowned = new bool[countStages + 1];
	public static int[] crownsNeededPerChapter = {0, 10, 20, 30, 40};
	
	/// <summary>
	/// Shekels won at the end of a stage-night.
	/// </summary>
	public static int[] bonusAtNight = {
		100, 110, 120, 130, 140, 150, 160, 170, 180, 190, 200, 210, 220, 230, 240,
		200, 210, 220, 230, 240, 250, 260, 270, 280, 290, 300, 310, 320, 330, 340,
		300, 310, 320, 330, 340, 350, 360, 370, 380, 390, 400, 410, 420, 430, 440,
		400, 410, 420, 430, 440, 450, 460, 470, 480, 490, 500, 510, 520, 530, 540,
		200, 225, 250, 275, 300, 325, 350, 375, 400, 425,
	};
	
	static SceneMeta() {
		// The title screen reads progress before any game scene has loaded the save.
		if (!Persistent.used)
			Persistent.Load(false, 0, 0, 0, 0);
	}
	
	public static int countCompleted {
		get {
			int count = 0;
			for (int i = 0; i < countStages; i++)
				if (completed[i]) count++;
			return count;
		}
	}
	
	public static int countCrowned {
		get {
			int count = 0;
			for (int i = 0; i < countStages; i++)
				if (crowned[i]) count++;
			return count;
		}
	}
	
	public static int GetChapter(int stage) {
		return stage / stagesPerChapter;
	}
	
	public static int StageInChapter(int stage, int chapter) {
		return stage - chapter * stagesPerChapter;
	}
	
	public static bool IsEndOfChapter(int stage) {
		return stage >= 0 && stage < countStages && stage % stagesPerChapter == stagesPerChapter - 1;
	}
	
	public static bool IsExpert(int stage) {
		return stage >= 0 && stage < countStages && stage % stagesPerChapter >= firstExpertInChapter;
	}
	
	public static bool ChapterLocked(int chapter) {
		if (chapter == 0)
			return false;
		return !completed[chapter * stagesPerChapter] && countCrowned < crownsNeededPerChapter[chapter];
	}
	
	public static bool StageLocked(int stage) {
		if (completed[stage])
			return false;
		int chapter = GetChapter(stage);
		if (ChapterLocked(chapter))
			return true;
		if (IsExpert(stage))
			return CrownsInChapter(chapter) < CrownsNeededForExpertLevel(stage);
		return stage % stagesPerChapter != 0 && !completed[stage - 1];
	}
	
	public static int CrownsInChapter(int chapter) {
		int count = 0;
		for (int i = chapter * stagesPerChapter; i < (chapter + 1) * stagesPerChapter && i < countStages; i++)
			if (crowned[i]) count++;
		return count;
	}
	
	public static int CrownsNeededForExpertLevel(int stage) {
		return crownsNeededPerExpertLevel[stage % stagesPerChapter - firstExpertInChapter];
	}
	
	/// <summary>
	/// True when the crowns in the current stage's chapter are exactly what an expert stage
	/// needs, that is when the crown just won opened it (the results screen asks after a first crown).
	/// </summary>
	public static bool ExpertLevelUnlocked() {
		int chapter = GetChapter(Game.stage);
		int crowns = CrownsInChapter(chapter);
		for (int i = firstExpertInChapter; i < stagesPerChapter; i++)
			if (crowns == CrownsNeededForExpertLevel(chapter * stagesPerChapter + i))
				return true;
		return false;
	}
	
	/// <summary>
	/// The unlock-all-stages purchase: every stage, endless included, counts as completed.
	/// </summary>
	public static void CompleteAll() {
		for (int i = 0; i < completed.Length; i++)
			completed[i] = true;
	}
	
	/// <summary>
	/// The scene holding a stage-night's castle, loaded additively into the Game scene.
	/// </summary>
	public static string GetSceneName(int stageNight) {
		return "Stage" + stageNight;
	}
	
	//
	// per stage-night data of the Game scene
	//
	
	public int[] floorsAtStart = {
		3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3,
		2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2,
		3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3,
		3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3, 3,
		2, 2, 2, 2, 2, 2, 2, 2, 2, 2,
	};
	public int[] floorsAtEnd = {
		3, 3, 4, 4, 4, 5, 5, 5, 6, 6, 6, 6, 7, 7, 7,
		4, 4, 4, 5, 5, 5, 5, 6, 6, 6, 6, 6, 7, 7, 7,
		5, 5, 5, 5, 6, 6, 6, 6, 7, 7, 7, 7, 8, 8, 8,
		5, 5, 5, 5, 6, 6, 6, 6, 7, 7, 7, 7, 8, 8, 8,
		3, 4, 4, 5, 5, 6, 6, 7, 7, 8,
	};
	// Stage 0 starts with the two spikes (75 each) its tutorial asks for before scream accrual opens.
	public int[] screams = {
		150, 100, 100, 125, 125, 125, 150, 150, 150, 175, 175, 175, 200, 200, 200,
		150, 150, 150, 175, 175, 175, 200, 200, 200, 225, 225, 225, 250, 250, 250,
		200, 200, 200, 225, 225, 225, 250, 250, 250, 275, 275, 275, 300, 300, 300,
		250, 250, 250, 275, 275, 275, 300, 300, 300, 325, 325, 325, 350, 350, 350,
		150, 160, 170, 180, 190, 200, 210, 220, 230, 240,
	};
	/// <summary>
	/// One spawn controller per stage-night, and the two that later endless nights (folded onto
	/// 68 and 69) play instead.
	/// </summary>
	public SpawnController[] spawnControllers = new SpawnController[70];
	public SpawnController[] backups = new SpawnController[2];
	
	public int GetFloorStart(int stageNight) {
		return floorsAtStart[stageNight];
	}
	
	public int GetFloorEnd(int stageNight) {
		return floorsAtEnd[stageNight];
	}
	
	public int GetScreams(int stageNight) {
		return screams[stageNight];
	}
	
	public SpawnController GetActiveController(int stageNight) {
		return spawnControllers[stageNight];
	}
	
	public void SetToBackup(int index) {
		spawnControllers[68 + index] = backups[index];
	}
	
	public void BeginSpawning(int stageNight) {
		SpawnController controller = GetActiveController(stageNight);
		controller.enabled = true;
		controller.Begin();
	}
	
	public void FinishSpawning(int stageNight) {
		GetActiveController(stageNight).enabled = false;
	}
}
