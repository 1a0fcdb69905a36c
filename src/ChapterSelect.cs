/*
 * Drives a horizontal chapter carousel from one scroll position x, measured in world units along a
 * strip of `length` split into equal icon slots. A drag moves x with the finger. On release,
 * DragEnd picks a slot and hands over to Focus, which plans a constant-deceleration glide that
 * Update integrates until x lands on that slot's center. On landing, OnSettle sets the static
 * chapter and plays feedback. Every frame, Update also lays out icons, arrows, badges and lock
 * chains from x. Static members go through the selector set in Awake, and chapterAtFocus and
 * focusAtChapter translate between slot indices and chapter numbers.
 */
using System;
using UnityEngine;

public class ChapterSelect : MonoBehaviour
{
	/// <summary>
	/// Arrow alpha while the stage select group is active or the focus is at an end slot (0 or 4).
	/// </summary>
	private const float arrowDisabledAlpha = 0.3f;

	/// <summary>
	/// Assigned in Awake; of the static members, only xFromZero checks it for null.
	/// </summary>
	public static ChapterSelect selector;

	/// <summary>
	/// Chapter number of the last settled slot, written by OnSettleLogical through chapterAtFocus
	/// and read by StageSelect.
	/// </summary>
	public static int chapter = 0;

	public ChapterSelectGroup chapterSelectGroup;

	public GameObject stageSelectGroup;

	public Camera cam;

	public Transform[] icons;

	public Animation[] anims;

	public Transform[] chains;

	public UISprite lArrow;

	public UISprite rArrow;

	public GameObject lArrowChapterNotPlayed;

	public GameObject rArrowChapterNotPlayed;

	public GameObject chapterNewGraphic;

	public Animation ocean;

	/// <summary>
	/// Slot under x, recomputed each Update by truncating x / sizeIcon.
	/// </summary>
	private int focus;

	/// <summary>
	/// Slot at the start of a drag; DragEnd compares against it so a flick always moves at least
	/// one slot.
	/// </summary>
	private int focusStart;

	private int focusOld;

	private bool dragging;

	/// <summary>
	/// True for moves started by FocusOn(int) or FocusChange; it lets such a move fire OnSettle and
	/// stops Drag from interrupting it mid-glide.
	/// </summary>
	private bool movedByTap;

	public float xOffset;

	private float x;

	/// <summary>
	/// Scroll position at the drag anchor; xAncTouch below holds the screen x of the touch at that
	/// moment.
	/// </summary>
	private float xAnc;

	private float xAncTouch;

	private float xOld;

	private float xStart;

	private float xTarg;

	public float length;

	private float dt;

	private float dtEnd;

	private float vel;

	private float vel0;

	public float accel;

	/// <summary>
	/// Stays true until the finger moves more than maxMoveForTap world units after a press on a
	/// resting carousel.
	/// </summary>
	private bool canTap = true;

	public float maxMoveForTap = 1f;

	private int previousOnSettle = -2;

	/// <summary>
	/// Width of one slot, e.g. length 5 with 5 icons gives 1.
	/// </summary>
	private float sizeIcon
	{
		get
		{
			return this.length / this.icons.Length;
		}
	}

	/// <summary>
	/// x shifted back by 1.5 slots, e.g. sizeIcon 1 and x 2.5 give 1; returns 0 when there is no
	/// selector.
	/// </summary>
	public static float xFromZero
	{
		get
		{
			return (!ChapterSelect.selector) ? 0f : (ChapterSelect.selector.x - ChapterSelect.selector.sizeIcon * 1.5f);
		}
	}

	/// <summary>
	/// Exact float equality, so it only holds after Update snaps x to xTarg or after
	/// FocusOnImmediate.
	/// </summary>
	public static bool settled
	{
		get
		{
			return ChapterSelect.selector.x == ChapterSelect.selector.FocusCenter(ChapterSelect.selector.focus);
		}
	}

	private void Awake()
	{
		ChapterSelect.selector = this;
		ChapterSelect.chapter = 0;
		// 0 is a chapter number here and maps to slot 1.
		this.FocusOnImmediate(0);
	}

	public void Dismiss()
	{
		this.chapterSelectGroup.gameObject.SetActive(false);
		base.gameObject.SetActive(false);
	}

	private void Update()
	{
		// A lifted finger ends the drag before this frame's movement is applied.
		if (this.dragging && !TouchCollector.touching)
		{
			this.DragEnd();
		}
		if (this.dragging)
		{
			// Tap phase: x does not follow the finger until it passes the threshold.
			if (this.canTap)
			{
				float dragDistance = Mathf.Abs(this.cam.ScreenToWorldPoint(new Vector3(this.xAncTouch, 0f, 0f)).x - this.cam.ScreenToWorldPoint(TouchCollector.lastTouchPosition).x);
				if (dragDistance > this.maxMoveForTap)
				{
					// Calling Drag again re-anchors at the current touch, so x starts following
					// without jumping by the threshold distance.
					ChapterSelect.Drag();
					this.canTap = false;
					int shift = (int)(this.x / this.length * this.icons.Length);
					this.chapterSelectGroup.OnShift(shift);
				}
			}
			else
			{
				// Moving the finger toward smaller screen x increases x; both points are converted
				// to world x before subtracting.
				this.x = this.xAnc + (this.cam.ScreenToWorldPoint(new Vector3(this.xAncTouch, 0f, 0f)).x - this.cam.ScreenToWorldPoint(TouchCollector.lastTouchPosition).x);
				// Per-frame velocity that DragEnd uses to project a flick.
				this.vel = (this.x - this.xOld) / Time.deltaTime;
			}
		}
		else
		{
			float dtOld = this.dt;
			this.dt += Time.deltaTime;
			if (this.dt > this.dtEnd)
			{
				// Fires only on the frame dt first passes dtEnd, and only after a drag or a tapped
				// move; dtEnd is then 0, so later frames skip it.
				if (dtOld <= this.dtEnd && (!this.canTap || this.movedByTap))
				{
					int settle = (int)(this.x / this.length * this.icons.Length);
					this.OnSettle(settle);
				}
				// Snapping removes integration error so settled can compare exactly.
				this.x = this.xTarg;
				this.dtEnd = 0f;
				this.vel = 0f;
			}
			else
			{
				// Constant deceleration toward the target, e.g. vel0 4, accel 8, dtEnd 0.5: at dt
				// 0.5, x = xStart + 2 − 1, the distance Focus planned.
				this.x = this.xStart + (this.dt * this.vel0 - 0.5f * (Mathf.Sign(this.vel) * this.accel) * this.dt * this.dt);
			}
		}
		this.x = this.Clamp(this.x);
		this.xOld = this.x;
		float slot = this.x / this.length * this.icons.Length;
		// With sizeIcon 1, x 2.9 gives focus 2.
		this.focus = (int)slot;
		for (int i = 0; i < this.icons.Length; i++)
		{
			Transform icon = this.icons[i];
			Vector3 position = icon.position;
			// At rest the focused icon sits at xOffset − sizeIcon, e.g. x 2.5, sizeIcon 1, i 2:
			// xOffset + 2 − 3.
			position.x = this.xOffset + i * this.sizeIcon - (this.x + this.sizeIcon * 0.5f);
			icon.position = position;
		}
		// Plays the ocean's "disable" clip when chapter is 3 and focus passes from slot 0 to slot
		// 1.
		if (ChapterSelect.chapter == 3 && this.focus == 1 && this.focusOld == 0)
		{
			this.ocean.Play("disable");
		}
		this.focusOld = this.focus;
		foreach (Animation animation in this.anims)
		{
			// Each icon animation returns to idle once Jive reports its settle clip finished.
			if (Jive.IsFinished(animation["settle"]))
			{
				animation.Play("idle");
			}
		}
		bool stageSelectOpen = ChapterSelect.selector.stageSelectGroup.activeSelf;
		// Slots 0 and 4 are treated as the ends, which matches five icons.
		this.lArrow.alpha = ((stageSelectOpen || this.focus == 0) ? ChapterSelect.arrowDisabledAlpha : 1f);
		this.rArrow.alpha = ((stageSelectOpen || this.focus == 4) ? ChapterSelect.arrowDisabledAlpha : 1f);
		// Each slot checks fixed chapter numbers for the new graphic and both arrow badges; the
		// outward badge is hidden at slots 0 and 4, and slot 1 always hides the new graphic.
		if (this.focus == 0)
		{
			if (!this.hasPlayedChapter(4))
			{
				this.chapterNewGraphic.SetActive(true);
			}
			else
			{
				this.chapterNewGraphic.SetActive(false);
			}
			this.lArrowChapterNotPlayed.SetActive(false);
			if (this.hasPlayedChapter(1))
			{
				this.rArrowChapterNotPlayed.SetActive(false);
			}
			else
			{
				this.rArrowChapterNotPlayed.SetActive(true);
			}
		}
		if (this.focus == 1)
		{
			this.chapterNewGraphic.SetActive(false);
			if (this.hasPlayedChapter(4))
			{
				this.lArrowChapterNotPlayed.SetActive(false);
			}
			else
			{
				this.lArrowChapterNotPlayed.SetActive(true);
			}
			if (this.hasPlayedChapter(2))
			{
				this.rArrowChapterNotPlayed.SetActive(false);
			}
			else
			{
				this.rArrowChapterNotPlayed.SetActive(true);
			}
		}
		if (this.focus == 2)
		{
			if (!this.hasPlayedChapter(2))
			{
				this.chapterNewGraphic.SetActive(true);
			}
			else
			{
				this.chapterNewGraphic.SetActive(false);
			}
			if (this.hasPlayedChapter(1))
			{
				this.lArrowChapterNotPlayed.SetActive(false);
			}
			else
			{
				this.lArrowChapterNotPlayed.SetActive(true);
			}
			if (this.hasPlayedChapter(3))
			{
				this.rArrowChapterNotPlayed.SetActive(false);
			}
			else
			{
				this.rArrowChapterNotPlayed.SetActive(true);
			}
		}
		if (this.focus == 3)
		{
			if (!this.hasPlayedChapter(3))
			{
				this.chapterNewGraphic.SetActive(true);
			}
			else
			{
				this.chapterNewGraphic.SetActive(false);
			}
			if (this.hasPlayedChapter(2))
			{
				this.lArrowChapterNotPlayed.SetActive(false);
			}
			else
			{
				this.lArrowChapterNotPlayed.SetActive(true);
			}
			if (this.hasPlayedChapter(5))
			{
				this.rArrowChapterNotPlayed.SetActive(false);
			}
			else
			{
				this.rArrowChapterNotPlayed.SetActive(true);
			}
		}
		if (this.focus == 4)
		{
			if (!this.hasPlayedChapter(5))
			{
				this.chapterNewGraphic.SetActive(true);
			}
			else
			{
				this.chapterNewGraphic.SetActive(false);
			}
			if (this.hasPlayedChapter(3))
			{
				this.lArrowChapterNotPlayed.SetActive(false);
			}
			else
			{
				this.lArrowChapterNotPlayed.SetActive(true);
			}
			this.rArrowChapterNotPlayed.SetActive(false);
		}
		// While stage select is open, this overrides the choices above and hides the arrows and
		// badges.
		if (stageSelectOpen)
		{
			this.lArrow.alpha = 0f;
			this.rArrow.alpha = 0f;
			this.lArrowChapterNotPlayed.SetActive(false);
			this.rArrowChapterNotPlayed.SetActive(false);
		}
		// chains[j] belongs to chapter j + 1, so chapters 1 to 4 are covered.
		for (int j = 0; j < 4; j++)
		{
			int chapterIndex = j + 1;
			if (SceneMeta.ChapterLocked(chapterIndex))
			{
				Vector3 localPosition = this.chains[j].localPosition;
				// A locked chain tracks its chapter's slot center relative to x, converted to
				// panel units by Jive.WorldToPanelX.
				localPosition.x = Jive.WorldToPanelX(this.FocusCenter(ChapterSelect.focusAtChapter[chapterIndex]) - this.x);
				this.chains[j].localPosition = localPosition;
			}
			else
			{
				// Nothing in this class reactivates a chain once hidden.
				this.chains[j].gameObject.SetActive(false);
			}
		}
	}

	private bool hasPlayedChapter(int chapterNumber)
	{
		// Chapter 1 counts as played; chapters 2 to 4 do when the previous chapter is locked or a
		// fixed completion flag is set; other numbers fall through to true.
		if (chapterNumber == 1)
		{
			return true;
		}
		if (chapterNumber == 2)
		{
			if (SceneMeta.ChapterLocked(1))
			{
				return true;
			}
			return SceneMeta.completed[15];
		}
		else
		{
			if (chapterNumber == 3)
			{
				if (SceneMeta.ChapterLocked(2))
				{
					return true;
				}
				return SceneMeta.completed[30];
			}
			else if (chapterNumber == 4)
			{
				if (SceneMeta.ChapterLocked(3))
				{
					return true;
				}
				return SceneMeta.completed[45];
			}
            else if (chapterNumber == 5)
            {
                if (SceneMeta.ChapterLocked(4))
                {
                    return true;
                }
                // GetInt returns 0 for a missing key, so an absent key does not count.
                if (PlayerPrefs.GetInt("MinionHasPlayedEndless") == 1) 
                {
                    return true;
                }
                return false;
            }
        }
		return true;
	}

	private float FocusCenter(int focus)
	{
		// E.g. sizeIcon 1 and focus 2 give 2.5.
		return (focus + 0.5f) * this.sizeIcon;
	}

	public static bool IsFocused(Transform scrollIcon)
	{
		return scrollIcon == ChapterSelect.selector.icons[ChapterSelect.selector.focus];
	}

	public static void FocusOn(Transform scrollIcon)
	{
		// Searches icons for the transform and glides there; unlike FocusOn(int), it leaves
		// movedByTap unchanged.
		int i;
		for (i = 0; i < ChapterSelect.selector.icons.Length; i++)
		{
			if (ChapterSelect.selector.icons[i] == scrollIcon)
			{
				break;
			}
		}
		MonoBehaviour.print("focus now = " + ChapterSelect.selector.focus + ", focus to = " + i);
		ChapterSelect.selector.Focus(i);
	}

	public void FocusOn(int focusTo)
	{
		this.movedByTap = true;
		this.Focus(focusTo);
	}

	public void FocusOnImmediate(int focusTo)
	{
		// focusTo is a chapter number mapped as in focusAtChapter, with unknown values going to
		// slot 1; the jump has no glide and no settle animation or sound.
		int slot = -1;

		if (focusTo == 0)
		{
			slot = 1;
		}
		if (focusTo == 1)
		{
			slot = 2;
		}
		if (focusTo == 2)
		{
			slot = 3;
		}
		if (focusTo == 3)
		{
			slot = 0;
		}
		if (focusTo == 4)
		{
			slot = 4;
		}
		if (slot == -1)
		{
			slot = 1;
		}
		focusTo = slot;
		this.xTarg = this.FocusCenter(focusTo);
		this.vel = 0f;
		this.vel0 = 0f;
		this.dtEnd = 0f;
		this.dt = 0f;
		this.xStart = this.FocusCenter(focusTo);
		this.x = this.FocusCenter(focusTo);
		this.focus = focusTo;
		this.focusStart = focusTo;
		this.focusOld = focusTo;
		this.chapterSelectGroup.OnShift(focusTo);
		this.OnSettleLogical();
		MonoBehaviour.print("CHAPTERSELECT FOCUSONIMMEDIATE " + focusTo);
	}

	private void Focus(int focusTo)
	{
		this.xTarg = this.FocusCenter(focusTo);
		float distance = this.xTarg - this.x;
		// Speed that decelerates to zero exactly at the target: v = √(2·accel·|d|), duration v /
		// accel. E.g. accel 8 and d −1 give vel −4 and dtEnd 0.5; d 0 gives 0 and settles on the
		// next frame.
		this.vel = Mathf.Sign(distance) * Mathf.Sqrt(2f * this.accel * Mathf.Abs(distance));
		this.vel0 = this.vel;
		this.dtEnd = Mathf.Abs(this.vel) / this.accel;
		this.dt = 0f;
		this.xStart = this.x;
	}

	public static void FocusChange(int delta)
	{
		ChapterSelect.selector.movedByTap = true;
		// Clamped to valid slots, e.g. focus 4 with delta +1 stays 4.
		int focusTo = Mathf.Clamp(ChapterSelect.selector.focus + delta, 0, ChapterSelect.selector.icons.Length - 1);
		ChapterSelect.selector.Focus(focusTo);
		ChapterSelect.selector.chapterSelectGroup.OnShift(focusTo);
	}

	public static void Drag()
	{
		// Ignored while a tapped move is still gliding; a press during a drag-fling takes over at
		// once, with canTap false.
		if (ChapterSelect.selector.vel != 0f && ChapterSelect.selector.movedByTap)
		{
			return;
		}
		ChapterSelect.selector.movedByTap = false;
		ChapterSelect.selector.canTap = (ChapterSelect.selector.vel == 0f);
		ChapterSelect.selector.dragging = true;
		ChapterSelect.selector.xAnc = ChapterSelect.selector.x;
		ChapterSelect.selector.xAncTouch = TouchCollector.lastTouchPosition.x;
		ChapterSelect.selector.focusStart = ChapterSelect.selector.GetFocus(ChapterSelect.selector.x);
	}

	public void DragEnd()
	{
		this.dt = 0f;
		// Projected stop point x ± v²/(2·accel), e.g. x 2.3, vel 1, accel 10 gives 2.35, which is
		// slot 2 when sizeIcon is 1.
		float pos = this.Clamp(this.x + Mathf.Sign(this.vel) * this.vel * this.vel / (2f * this.accel));
		int focusTo = this.GetFocus(pos);
		// If the projection stays in the start slot after a real drag with speed, step one slot
		// toward the velocity, e.g. 2 becomes 3.
		if (focusTo == this.focusStart && !Jive.IsZero(this.vel, 0.001f) && !this.canTap)
		{
			focusTo = Mathf.Clamp(focusTo + (int)Mathf.Sign(this.vel), 0, this.icons.Length - 1);
		}
		this.dragging = false;
		this.Focus(focusTo);
	}

	private int GetFocus(float pos)
	{
		return (int)(pos / this.length * this.icons.Length);
	}

	public static ScrollIcon GetFocusedIcon()
	{
		// The ScrollIcon is looked up under the focused icon's first child.
		return ChapterSelect.selector.icons[ChapterSelect.selector.focus].GetChild(0).GetComponentInChildren<ScrollIcon>();
	}

	public static bool CanTap()
	{
		return ChapterSelect.selector.canTap;
	}

	private void OnPress(bool isDown)
	{
		if (isDown)
		{
			// Release is detected in Update through TouchCollector.touching.
			ChapterSelect.Drag();
		}
	}

	private float Clamp(float x)
	{
		// Keeps x between the centers of the first and last slots, e.g. 0.5 to 4.5 for length 5
		// and 5 icons.
		return Mathf.Clamp(x, this.sizeIcon * 0.5f, this.length - this.sizeIcon * 0.5f);
	}

	/// <summary>
	/// settle is only logged; the animation played is picked by the current focus.
	/// </summary>
	public void OnSettle(int settle)
	{
		Debug.Log("on settle " + settle + " previousOnSettle " + this.previousOnSettle);
		this.OnSettleLogical();
		Animation animation = this.anims[this.focus];
		animation.Stop();
		animation.Play("settle");
		Audio.Play(Audio.audioIns.selectChapter);
		this.previousOnSettle = settle;
	}

	private void OnSettleLogical()
	{
		ChapterSelect.chapter = ChapterSelect.chapterAtFocus[this.focus];
		this.chapterSelectGroup.OnSettle();
		// Re-enables the arrows that StageSelect disables.
		ChapterSelect.selector.lArrow.enabled = true;
		ChapterSelect.selector.rArrow.enabled = true;
	}

	public static void StageSelect()
	{
		if (!SceneMeta.ChapterLocked(ChapterSelect.chapter))
		{
			// Chapter 4 skips the stage select and calls TitleScreen.ToScene(60) directly.
			if (ChapterSelect.chapter == 4)
			{
				(UnityEngine.Object.FindObjectOfType(typeof(TitleScreen)) as TitleScreen).ToScene(60);
			}
			else
			{
				ChapterSelect.selector.chapterSelectGroup.OnSelect();
				ChapterSelect.selector.stageSelectGroup.SetActive(true);
				(UnityEngine.Object.FindObjectOfType(typeof(TitleScreen)) as TitleScreen).state = TitleScreen.State.stageSelect;
				// A failed content request is logged and swallowed, so the arrows and sound below
				// still run.
				try
				{
					UpsightContentRequester.Go("game_episode_select");
				}
				catch (Exception)
				{
					Debug.Log("Upsight Manager not found");
				}
			}
			ChapterSelect.selector.lArrow.enabled = false;
			ChapterSelect.selector.rArrow.enabled = false;
			Audio.Play(Audio.audioIns.selectStage);
		}
	}

	/// <summary>
	/// Slot to chapter; it is the inverse of focusAtChapter, e.g. slot 0 holds chapter 3, and
	/// chapter 3 sits at slot 0.
	/// </summary>
	private static readonly int[] chapterAtFocus = new int[]
	{
		3,
		0,
		1,
		2,
		4
	};

	private static readonly int[] focusAtChapter = new int[]
	{
		1,
		2,
		3,
		0,
		4
	};
}
