/*
 * Runs the shop's horizontal carousel for one category of slots at a time. Update lays the live
 * slots out along x each frame and enlarges the focused slot and its nearer neighbour. It moves
 * the scroll position x either by following a drag or by a constant-deceleration glide toward a
 * target slot. Static helpers reach the one instance that Start stores in scroller, so most of
 * them need Start to have run. SetCategory swaps the live slot array, resets all motion state and
 * replays the staggered pop-in.
 */
using System;
using UnityEngine;

public class Scroller : MonoBehaviour
{
	/// <summary>
	/// Icons pop in one every timePerIcon seconds. The delayIconsUp wait is used only for the first
	/// category shown after Start.
	/// </summary>
	private const float delayIconsUp = 0.5f;

	private const float timePerIcon = 0.1f;

	public static Scroller scroller;

	public Transform centerGroup;

	public CategoryTab autoTab;

	public CategoryTab skipTab;

	public Category category;

	public Transform[] autoIcons;

	public Transform[] minionIcons;

	public Transform[] manualIcons;

	public Transform[] skipIcons;

	/// <summary>
	/// The live slot array; slots of the other categories are parked off-screen.
	/// </summary>
	public Transform[] icons;

	/// <summary>
	/// focus is the slot index under x. focusStart is the focus when a drag began, and focusOld is
	/// last frame's focus, used to detect changes.
	/// </summary>
	private int focus;

	private int focusStart;

	private int focusOld;

	private bool dragging;

	public bool locked;

	public float offset;

	public float margin;

	private float sizeIcon;

	private float sizeIconBig;

	public float scaleIconSmall;

	/// <summary>
	/// x is the scroll position from 0 to length, with slot i centered at
	/// (i+0.5)*(sizeIcon+margin). xAnc and xAncTouch hold x and the screen touch x at the start of
	/// a drag.
	/// </summary>
	private float x;

	private float xAnc;

	private float xAncTouch;

	private float xOld;

	private float xStart;

	/// <summary>
	/// xStart and xTarg are the glide's start and end, dt and dtEnd its elapsed and total time.
	/// vel0 is the starting speed, and accel is the deceleration.
	/// </summary>
	private float xTarg;

	private float length;

	private float dt;

	private float dtEnd;

	private float vel;

	private float vel0;

	public float accel;

	public AnimationClip enable;

	public AnimationClip disable;

	public AnimationClip loop;

	public UISprite arrowL;

	public UISprite arrowR;

	/// <summary>
	/// Number of live slots whose enable clip has already been started.
	/// </summary>
	private int iconsUp;

	private float time;

	public float yPad = 502f;

	/// <summary>
	/// Stays true until a drag moves farther than maxMoveForTap screen widths. A drag that begins
	/// while the carousel is still moving starts with it false.
	/// </summary>
	private bool canTap = true;

	public float maxMoveForTap = 1f;

	private bool useDelayIconsUp = true;

	/// <summary>
	/// Copies the category's slots into icons and enables their ScrollIcon, which sits under each
	/// slot's first child.
	/// </summary>
	private void Enable(Transform[] iconsCat)
	{
		this.icons = new Transform[iconsCat.Length];
		for (int i = 0; i < iconsCat.Length; i++)
		{
			this.icons[i] = iconsCat[i];
			this.icons[i].GetChild(0).GetComponentInChildren<ScrollIcon>().Enable(true);
		}
	}

	private void Disable(Transform[] iconsCat)
	{
		foreach (Transform slot in iconsCat)
		{
			// Parks the slot below view in world space and disables its ScrollIcon, so the slot
			// stops updating.
			slot.position = new Vector3(0f, -5f, 0f);
			slot.GetChild(0).GetComponentInChildren<ScrollIcon>().Enable(false);
		}
	}

	/// <summary>
	/// Gives each slot's first child an Animation with the enable, disable and loop clips, starting
	/// at zero scale so the enable clip can pop it in. This must run before SetCategory and Update
	/// play those clips.
	/// </summary>
	private void InitializeIcons(Transform[] icons)
	{
		foreach (Transform slot in icons)
		{
			Transform child = slot.GetChild(0);
			child.localScale = new Vector3(0f, 0f, 1f);
			child.gameObject.AddComponent<Animation>();
			Animation animation = child.animation;
			animation.AddClip(this.enable, "enable");
			animation.AddClip(this.disable, "disable");
			animation.AddClip(this.loop, "loop");
		}
	}

	public void DestroySkipTab()
	{
		this.SetCategory(Category.auto);
		this.autoTab.OnClick();
		UnityEngine.Object.Destroy(this.skipTab.gameObject);
	}

	/// <summary>
	/// Without a registered carousel, this still refreshes the shelf.
	/// </summary>
	public static void Refresh()
	{
		if (Scroller.scroller != null)
		{
			foreach (Transform slot in Scroller.scroller.icons)
			{
				slot.GetChild(0).GetComponentInChildren<ScrollIcon>().Refresh();
			}
		}
		if (Jive.trapShelf != null)
		{
			Jive.trapShelf.Refresh();
		}
	}

	public void SetCategory(Category c)
	{
		switch (c)
		{
		case Category.auto:
			this.Enable(this.autoIcons);
			this.Disable(this.minionIcons);
			this.Disable(this.manualIcons);
			this.Disable(this.skipIcons);
			break;
		case Category.minion:
			this.Disable(this.autoIcons);
			this.Enable(this.minionIcons);
			this.Disable(this.manualIcons);
			this.Disable(this.skipIcons);
			break;
		case Category.manual:
			this.Disable(this.autoIcons);
			this.Disable(this.minionIcons);
			this.Enable(this.manualIcons);
			this.Disable(this.skipIcons);
			break;
		case Category.skip:
			this.Disable(this.autoIcons);
			this.Disable(this.minionIcons);
			this.Disable(this.manualIcons);
			this.Enable(this.skipIcons);
			break;
		}
		this.category = c;
		int count = this.icons.Length;
		// For example, 5 slots of size 80 with margin 20 give a length of 500.
		this.length = count * (this.sizeIcon + this.margin);
		this.focus = 0;
		this.focusStart = 0;
		this.focusOld = 0;
		// With dtEnd at 0, Update's glide branch snaps straight to xTarg on the next frame.
		this.x = this.FocusCenter(0);
		this.xOld = this.x;
		this.xStart = this.x;
		this.xTarg = this.x;
		this.dt = 0f;
		this.dtEnd = 0f;
		this.vel = 0f;
		this.vel0 = 0f;
		// Restarts the pop-in: every slot's content is stopped and shrunk to zero until Update
		// plays its enable clip.
		this.iconsUp = 0;
		this.time = 0f;
		foreach (Transform slot in this.icons)
		{
			Transform child = slot.GetChild(0);
			child.animation.Stop();
			child.localScale = new Vector3(0f, 0f, 1f);
			Transform nameChild = child.FindChild("Name");
			nameChild.GetComponent<UISprite>().MakePixelPerfect();
		}
		Scroller.Refresh();
	}

	private void Start()
	{
		Scroller.scroller = this;
		if (ResolutionAdjust.isPad)
		{
			Vector3 localPosition = this.centerGroup.localPosition;
			localPosition.y = this.yPad;
			this.centerGroup.localPosition = localPosition;
		}
		// The slot size is measured from the first slot already in icons, so icons must hold at
		// least one slot from the scene. sizeIcon is that width scaled by scaleIconSmall.
		Bounds bounds = NGUIMath.CalculateAbsoluteWidgetBounds(this.icons[0]);
		this.sizeIconBig = bounds.extents.x * 2f;
		this.sizeIcon = this.sizeIconBig * this.scaleIconSmall;
		this.InitializeIcons(this.autoIcons);
		this.InitializeIcons(this.minionIcons);
		this.InitializeIcons(this.manualIcons);
		this.InitializeIcons(this.skipIcons);
		this.useDelayIconsUp = true;
		this.SetCategory(Category.auto);
		Scroller.Refresh();
	}

	private void Update()
	{
		if (this.iconsUp != this.icons.Length)
		{
			this.time += Time.deltaTime;
			if (!this.useDelayIconsUp || this.time >= delayIconsUp)
			{
				if (this.useDelayIconsUp)
				{
					this.useDelayIconsUp = false;
					this.time -= delayIconsUp;
				}
				// For example, 0.35 s after the delay gives (int)3.5, so 3 slots are shown, capped
				// at the slot count.
				int iconsToShow = Mathf.Clamp((int)(this.time / timePerIcon), 0, this.icons.Length);
				for (int i = this.iconsUp; i < iconsToShow; i++)
				{
					this.icons[i].GetChild(0).animation.Play("enable");
				}
				this.iconsUp = iconsToShow;
			}
		}
		// A drag ends as soon as no touch remains, before x is updated below.
		if (this.dragging && !Touches.touching)
		{
			this.DragEnd();
		}
		if (this.dragging)
		{
			Camera mainCamera = UICamera.mainCamera;
			if (this.canTap)
			{
				// Movement is measured as a fraction of the screen width, so the default
				// maxMoveForTap of 1 means a full width.
				float moved = Mathf.Abs((this.xAncTouch - Touches.firstTouchPosition.x) / Screen.width);
				if (moved > this.maxMoveForTap)
				{
					Scroller.Drag();
					this.canTap = false;
				}
			}
			if (!this.canTap)
			{
				// x follows the finger's world-space shift from the anchor, so moving the finger
				// left increases x.
				this.x = this.xAnc + (mainCamera.ScreenToWorldPoint(new Vector3(this.xAncTouch, 0f, 0f)).x - mainCamera.ScreenToWorldPoint(Touches.firstTouchPosition).x);
				this.vel = (this.x - this.xOld) / Time.deltaTime;
			}
		}
		else
		{
			this.dt += Time.deltaTime;
			if (this.dt > this.dtEnd)
			{
				this.x = this.xTarg;
				this.dtEnd = 0f;
				this.vel = 0f;
			}
			else
			{
				// The glide follows x0 + v0·t − ½·a·t², with the deceleration opposing the sign of
				// vel, which stays fixed during the glide. After dtEnd, x snaps to xTarg.
				this.x = this.xStart + (this.dt * this.vel0 - 0.5f * (Mathf.Sign(this.vel) * this.accel) * this.dt * this.dt);
			}
		}
		this.x = this.Clamp(this.x);
		this.xOld = this.x;
		// position is x in slot units, and focus is its integer part clamped to a valid index. For
		// example, 2.3 gives focus 2, neighbor 1 (sign of −0.2) and focusWeight 0.8.
		float position = this.x / this.length * this.icons.Length;
		this.focus = (int)Mathf.Clamp(position, 0f, this.icons.Length - 1);
		int neighbor = (int)Mathf.Sign(position - this.focus - 0.5f) + this.focus;
		float focusWeight = 1f - Mathf.Abs(position - this.focus - 0.5f);
		// The focused slot takes the focusWeight share of the growth from scaleIconSmall to 1, and
		// the neighbour takes the rest.
		float focusScale = this.scaleIconSmall + focusWeight * (1f - this.scaleIconSmall);
		float neighborScale = this.scaleIconSmall + (1f - focusWeight) * (1f - this.scaleIconSmall);
		int firstIndex = this.focus;
		float neighborOffset = 0f;
		// When the neighbour is on the left, the layout counts one slot fewer at small size and
		// adds the neighbour's enlarged width instead.
		if (neighbor == this.focus - 1)
		{
			firstIndex--;
			neighborOffset = this.sizeIconBig * neighborScale + this.margin;
		}
		firstIndex = Mathf.Clamp(firstIndex, 0, this.icons.Length - 1);
		float focusOffset = (this.sizeIconBig * focusScale + this.margin) * (position - this.focus);
		// start is the distance from the row's left edge to the current point in the enlarged
		// layout. Using left = -start puts that point at world x 0.
		float start = firstIndex * (this.sizeIcon + this.margin) + neighborOffset + focusOffset;
		float left = -start;
		for (int j = 0; j < this.icons.Length; j++)
		{
			float width;
			Transform slot = this.icons[j];
			if (j == this.focus || j == neighbor)
			{
				float scale = (j != this.focus) ? neighborScale : focusScale;
				slot.localScale = new Vector3(scale, scale, scale);
				width = this.sizeIconBig * scale;
			}
			else
			{
				slot.localScale = new Vector3(this.scaleIconSmall, this.scaleIconSmall, this.scaleIconSmall);
				width = this.sizeIcon;
			}
			Vector3 slotPosition = Vector3.zero;
			// Each slot is centered within its width plus margin, and left then advances to its
			// right edge.
			slotPosition.x = left + this.margin * 0.5f + width * 0.5f;
			slotPosition.y = base.transform.position.y + this.offset;
			slotPosition.z = -0.01f;
			slot.position = slotPosition;
			left = slotPosition.x + this.margin * 0.5f + width * 0.5f;
		}
		// On a focus change, the old slot is stopped only if it was looping, so an unfinished
		// pop-in keeps playing. Otherwise the focused slot switches to its loop once its enable
		// clip finishes.
		if (this.focus != this.focusOld)
		{
			Audio.Play(Audio.audioIns.scroll);
			Animation animation = this.icons[this.focusOld].GetChild(0).animation;
			if (animation["loop"].enabled)
			{
				animation.Stop();
			}
			this.icons[this.focus].GetChild(0).animation.Play("loop");
		}
		else
		{
			Animation focusedAnimation = this.icons[this.focus].GetChild(0).animation;
			if (Jive.IsFinished(focusedAnimation["enable"]))
			{
				focusedAnimation.Play("loop");
			}
		}
		this.arrowL.enabled = (this.focus > 0);
		this.arrowR.enabled = (this.focus < this.icons.Length - 1);
		this.focusOld = this.focus;
	}

	public void Bounce()
	{
		this.icons[this.focus].GetChild(0).animation.Play("enable");
	}

	private float FocusCenter(int focus)
	{
		// For example, slot 2 with size 80 and margin 20 is centered at 250.
		return (focus + 0.5f) * (this.sizeIcon + this.margin);
	}

	public static bool IsFocused(Transform scrollIcon)
	{
		// Compares slot transforms, so callers pass a ScrollIcon's grandparent.
		return scrollIcon == Scroller.scroller.icons[Scroller.scroller.focus];
	}

	public static void FocusOn(Transform scrollIcon)
	{
		int focusTo;
		// If the transform is not found, focusTo ends at icons.Length; Update's Clamp then keeps x
		// within the last slot.
		for (focusTo = 0; focusTo < Scroller.scroller.icons.Length; focusTo++)
		{
			if (Scroller.scroller.icons[focusTo] == scrollIcon)
			{
				break;
			}
		}
		Scroller.scroller.Focus(focusTo);
	}

	public void Focus(int focusTo)
	{
		this.xTarg = this.FocusCenter(focusTo);
		float distance = this.xTarg - this.x;
		// Picks the starting speed so that constant deceleration stops exactly at xTarg: v =
		// √(2·a·|d|) over |v|/a seconds. For example, d = 100 and a = 200 give v = 200 for 1 s,
		// and a distance of 0 snaps at once.
		this.vel = Mathf.Sign(distance) * Mathf.Sqrt(2f * this.accel * Mathf.Abs(distance));
		this.vel0 = this.vel;
		this.dtEnd = Mathf.Abs(this.vel) / this.accel;
		this.dt = 0f;
		this.xStart = this.x;
	}

	public static void Drag()
	{
		// A locked carousel ignores new drags.
		if (Scroller.scroller.locked)
		{
			return;
		}
		// A touch that lands during a glide can only stop or steer the scroll and never counts as
		// a tap.
		Scroller.scroller.canTap = Jive.IsZero(Scroller.scroller.vel, 0.001f);
		Scroller.scroller.dragging = true;
		Scroller.scroller.xAnc = Scroller.scroller.x;
		Scroller.scroller.xAncTouch = Touches.firstTouchPosition.x;
		Scroller.scroller.focusStart = Scroller.scroller.GetFocus(Scroller.scroller.x);
	}

	public void DragEnd()
	{
		this.dt = 0f;
		// Projects where the current speed would coast to under the deceleration (x + v|v|/2a). If
		// that is still the slot the drag began on, a real flick moves one slot in its direction.
		float pos = this.Clamp(this.x + Mathf.Sign(this.vel) * this.vel * this.vel / (2f * this.accel));
		int target = this.GetFocus(pos);
		if (target == this.focusStart && !Jive.IsZero(this.vel, 0.001f) && !this.canTap)
		{
			target = Mathf.Clamp(target + (int)Mathf.Sign(this.vel), 0, this.icons.Length - 1);
		}
		this.dragging = false;
		this.Focus(target);
	}

	private int GetFocus(float pos)
	{
		// Truncates, so any position inside slot i's span maps to i; there is no clamp, so callers
		// pass clamped positions.
		return (int)(pos / this.length * this.icons.Length);
	}

	public static ScrollIcon GetFocusedIcon()
	{
		return Scroller.scroller.icons[Scroller.scroller.focus].GetChild(0).GetComponentInChildren<ScrollIcon>();
	}

	public static bool CanTap()
	{
		return Scroller.scroller.canTap;
	}

	private void OnPress(bool isDown)
	{
		if (isDown)
		{
			Scroller.Drag();
		}
	}

	private float Clamp(float x)
	{
		// Keeps x between the centers of the first and last slots, for example 50 to 450 for 5
		// slots of 80 with margin 20.
		return Mathf.Clamp(x, this.margin * 0.5f + this.sizeIcon * 0.5f, this.length - (this.margin * 0.5f + this.sizeIcon * 0.5f));
	}

	public static bool CanAfford(Category c)
	{
		// Any category other than auto and minion, skip included, checks the manual slots.
		Transform[] categoryIcons = (c != Category.auto) ? ((c != Category.minion) ? Scroller.scroller.manualIcons : Scroller.scroller.minionIcons) : Scroller.scroller.autoIcons;
		for (int i = 0; i < categoryIcons.Length; i++)
		{
			TrapType type = categoryIcons[i].GetChild(0).GetComponentInChildren<ScrollIcon>().type;
			// Returns true at the first unlocked, unowned trap that the decoded balance covers.
			if (!TrapMeta.IsLocked(type) && !TrapMeta.IsPurchased(type) && TrapMeta.GetPurchaseCost(type) <= globalData.Decryptionnum(Game.shekels))
			{
				return true;
			}
		}
		return false;
	}
}
