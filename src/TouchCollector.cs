/*
 * Tracks a single touch on chapter select. A press becomes a drag through ChapterSelect.Drag, and
 * a release is handled in LateUpdate as a tap that moves focus or opens stage select.
 */
using UnityEngine;

public class TouchCollector : MonoBehaviour {
	public static bool touching = false;
	public static Vector3 lastTouchPosition;
	
	public GameObject stageSelectGroup;
	
	bool down;
	bool up;
	
	void Update() {
		
		bool wasTouching = touching;
		// Touching stays true only while exactly one touch is down and has neither ended nor been
		// canceled. Losing it counts as a release.
		touching = touching && Input.touches.Length == 1 && Input.touches[0].phase != TouchPhase.Ended && !(Input.touches[0].phase == TouchPhase.Canceled);
		
		if (touching) {
			lastTouchPosition = Input.touches[0].position;
		}
		else if (wasTouching) {
			down = false;
			up = true;
		}
		
		if (down && Input.touches.Length > 0) {
			touching = true;
			
			lastTouchPosition = Input.touches[0].position;
			ChapterSelect.Drag();
	
			down = false;
		}
		
	}
	
	void LateUpdate() {
		if (up && ChapterSelect.CanTap() && !stageSelectGroup.activeSelf) {
			// With a 1080 pixel width, a release at x 200 moves focus left and one at x 800 moves
			// it right. A release in between opens stage select, but only once settled.
			float screenWidth3rd = Screen.width / 3f;
			if (lastTouchPosition.x < screenWidth3rd) {
				ChapterSelect.FocusChange(-1);
			}
			else if (lastTouchPosition.x > 2 * screenWidth3rd) {
				ChapterSelect.FocusChange(1);
			}
			else if (ChapterSelect.settled) {
				ChapterSelect.StageSelect();
			}
		}
		// Cleared every frame, so each release is acted on at most once.
		up = false;
	}
	
	void OnPress(bool isDown) {
		if (isDown) {
			down = true;
			up = false;
		} else {
			down = false;
			up = true;
		}
	}
	
	public void Cancel() {
		up = false;
		down = false;
	}
}
