/*
 * Sets up one stage button in the level-select grid from the global chapter and the stage index.
 * It picks the backing sprite, crowns, lock and completion visuals from SceneMeta, and on click
 * starts that stage. SetStage must run before any click, because it sets the scene number that
 * OnClick loads.
 */
using UnityEngine;

public class StageIcon : MonoBehaviour {
	int scene;
	
	enum Type {normal, expert}
	Type type;
	
	public UISprite backing;
	public UISprite crownBig;
	public UISprite crownBigExpert;
	public UISprite crownSmall;
	public UILabel crownsNeededLabel;
	public UILabel crownsNeededDescr;
	public UILabel numberLabel;
	public GameObject completed;
	
	public void SetStage(int stage) {
		// Each chapter spans 15 scenes, so stage 4 in chapter 2 gives scene 34.
		scene = stage + ChapterSelect.chapter * 15;
		type = SceneMeta.IsExpert(scene) ? Type.expert : Type.normal;
		
		bool crowned = SceneMeta.crowned[scene];
		crownBig.enabled = crowned && type == Type.normal;
		crownBigExpert.enabled = crowned && type == Type.expert;
		
		bool locked = SceneMeta.StageLocked(scene);
		
		if (locked) {
			// Locked icons lose the intro-to-loop script on their first child.
			AnimationIntroToLoop script = transform.GetChild(0).GetComponent<AnimationIntroToLoop>();
			Destroy(script);
		}
		
		if (type == Type.normal) {
			crownSmall.enabled = false;		
			crownsNeededLabel.enabled = false;
			crownsNeededDescr.enabled = false;
			if (locked) {
				backing.spriteName = "levelselect_lvlbutton_locked";
				numberLabel.enabled = false;
			} else {
				if (ChapterSelect.chapter == 3)
					backing.spriteName = "levelselect_lvlbutton_beachchapter";
				else {
					// Chapters 0 to 2 map to sprites 1 to 3. Chapter 3 took the beach branch, and
					// higher chapters clamp to sprite 3.
					backing.spriteName = "levelselect_lvlbutton_chapter" + Mathf.Clamp(ChapterSelect.chapter + 1, 1, 3);
				}
			}
		} else if (locked) {
			backing.spriteName = "levelselect_lvlbutton_masterlevel_locked";
			// Locked expert stages keep their crown labels and show the required count with an "x"
			// suffix, such as "5x".
			crownsNeededLabel.text = SceneMeta.CrownsNeededForExpertLevel(scene) + "x";
		} else {
			backing.spriteName = "levelselect_lvlbutton_masterlevel";
			crownsNeededLabel.enabled = false;
			crownsNeededDescr.enabled = false;
			crownSmall.enabled = false;
		}
		if (locked)
			numberLabel.enabled = false;
		else {
			numberLabel.text = string.Empty + (stage + 1);
		}
		
		// The completed marker is only ever hidden here, never shown.
		if (locked || !SceneMeta.completed[scene])
			completed.SetActive(false);
		
		backing.MakePixelPerfect();
	}
	
	void OnClick() {
		// The lock is checked again at click time rather than relying on the visuals set earlier.
		if (SceneMeta.StageLocked(scene))
			return;
		TrapShelf.Clear();
		(FindObjectOfType(typeof(TitleScreen)) as TitleScreen).ToScene(scene);
		Audio.Play(Audio.audioIns.selectStage);
		
	}
}
