/*
 * Runs the scripted tutorial as a state machine over the Part enum. SetPart does the one-time
 * setup for a step, such as dialogue, arrows, shelf locks, timers and spawns. Update then polls
 * each frame for that step's exit condition and calls Proceed to move to the next enum value, or
 * Recede to step back. Dialogue text passes through ProcessText, which records where the visible
 * characters sit among markup tags so the typewriter in Update can reveal it gradually. Outside
 * code reports events through the static Tap and TrapPlaced and through WaveComplete and
 * PowerupUsed. Failed placements detour into the c-prefixed parts and return to partReturn after a
 * tap.
 */
using UnityEngine;

public class Tutorial : MonoBehaviour
{
	/// <summary>
	/// Set in Start so the static Tap and TrapPlaced entry points can reach the live instance; they
	/// use it without a null check, so they must not run before Start.
	/// </summary>
	public static Tutorial tutorial;
	
	public Game game;
	
	public SceneMeta sceneMeta;
	
	private SpawnController spawnController;
	
	public GameObject lightning;
	
	/// <summary>
	/// Vertical position of the dialogue group for speech bubbles; FaceSay uses faceSayY instead,
	/// and FaceSayAt overrides either with an explicit value such as faceSayYLow or faceSayYMid.
	/// </summary>
	public float speechBubbleY;
	public int speechBubbleMaxWidth = 672;
	public float faceSayY = 220;
	public float faceSayYLow = -284;
	public float faceSayYMid = 144;
	public Vector3 faceSayTextPos = new Vector3(-185, 2, 0);
	public int faceSayMaxWidth = 515;
	public Vector3 speechNextPos = Vector3.zero;
	public Vector3 faceSayNextPos = Vector3.zero;
	private bool faceSay = false;
	
	/// <summary>
	/// Label x positions that SpeechBubble picks between with its big flag.
	/// </summary>
	public float smallX;
	public float bigX;
	/// <summary>
	/// TextBig multiplies the label scale by this and TextBigEnd divides it back, so the two calls
	/// must stay paired or the label keeps a changed size.
	/// </summary>
	public float bigTextScale = 1;
	
	/// <summary>
	/// Visible characters revealed per second of typeTime; for example, 20 with 0.25 s elapsed
	/// gives a count of 5.
	/// </summary>
	public float typeCharSpeed = 1;
	
	public float speedPulseArrow = 1;
	public float highOffsetArrow = 1;
	
	public Animation powerupTray;
	
	public Transform diaGroup;
	
	public Animation diaAnim;
	public Transform back;
	public UISprite zigBig;
	public UISprite zigSmall;
	public Animation doombadHead;
	
	public UILabel label;
	public Transform next;
	public bool touched = false;
	
	/// <summary>
	/// skips[k] holds the index in the processed text of the k-th visible character, and
	/// skipsLength counts the visible characters. The array is sized to the whole text, so it
	/// always has room.
	/// </summary>
	private int[] skips;
	private int skipsLength;
	private string text, textOld;
	/// <summary>
	/// Seconds since typewriting began; -1 means no typewriting is running. SetPart restores -1, so
	/// a new part stays quiet until it calls Typewrite.
	/// </summary>
	private float typeTime = -1;
	
	public Transform arrow1, arrow2;
	
	public GameObject lightFlickers;
	
	public Character knight1;
	public Character knight2;
	
	public GameObject nightHeaderGroup;
	
	public GameObject screamGroup;
	
	public TrapShelf trapShelf;
	public GarbageCan garbageCan;
	public PauseButton pauseButton;
	
	private Evilstein stein;
	private bool shocked;
	
	/// <summary>
	/// Indexed by the Speech enum value, so it needs at least three clips in the order normal,
	/// shock, angry.
	/// </summary>
	public AudioClip[] speechSounds;
	private enum Speech
	{
		normal,
		shock,
		angry,
	}
	/// <summary>
	/// Speak reads this at the moment SpeechBubble or FaceSay runs. Callers set it just before the
	/// call and reset it to normal right after, so only that one line uses the other sound.
	/// </summary>
	private Speech speech;
	
	public AudioClip music;

	public AudioClip proceedClip;
	
	/// <summary>
	/// Durations handed to Timer in particular parts; each is counted down by TimerDone in Update.
	/// </summary>
	public float stage2ShieldTime;
	public float stage3AddTime;
	public float stage3DoomsdayTime;
	public float stage4MegaScreamTime;
	public float stage5InitialTime;
	public float stage5CameraTime;
	
	/// <summary>
	/// Seconds a placement nag stays up before Update hides it. A touch sets failTimer to zero, so
	/// touching hides the nag at once.
	/// </summary>
	public float trapPlacementFailureTime;
	private float failTimer;
	private bool fail;
	/// <summary>
	/// Markup substituted for every "[hi]" in dialogue; a later "[-]" in the same string closes it.
	/// </summary>
	private string hi = "[FF0000]";
	
	/// <summary>
	/// Nag lines that TrapPlacedInternal picks by placement result; door, ladder, trap and outside
	/// are also the lines for the c-prefixed parts.
	/// </summary>
	private string scream =		"你在偷什么懒！如果我不能舒服的坐在贵族的椅子上喝茶，看我怎么收拾你！";
	private string door =		"恶魔！！你不能把陷阱放在门前，那样有火灾隐患！";
	private string window =		"你要把它挂在窗户上吗？我开始有点担心你的智商了！";
	private string ladder =		"不要堵住梯子顶端！否则我怎么爬下去回我的黑暗寝宫？！";
	private string trap =		"恶魔！！你没有看到那里已经有一个陷阱了吗？换个地儿试试吧！";
	private string outside =	"陷阱要放在[hi]城堡里[-]！╮(╯▽╰)╭ 哎……";
	private string gap =		"不能放在那里！擦亮你的眼睛看清楚了！";
	private string trapDoor =	"活板门需要放在另一个楼层的上面！听我的没错！";
	private string minion =		"这个楼层已经有足够的佣兵了！我可不想帮他们收拾战场。";
	private string spark =		"满城堡的光电恶魔，我的城堡快被闪瞎了！";
	private string sparkLadderTop = "神马……你为什么试着放在这里？换个地方！！";
	private string boulder =	"这里已经有一个巨石了……你知道自己在做什么吗？";
	private string goo =		"呃！！不要把我心爱的小陷阱放在奇怪的黏性物上面！这些脏兮兮的英雄好讨厌……";
	
	public GameObject dialogueDismisser;
	
	/// <summary>
	/// Only stages 0 and 1 pick a starting part here. For any other stage, part keeps its default
	/// of none, so Update does nothing until something calls SetPart.
	/// </summary>
	private void Start()
	{
		tutorial = this;
		stein = GameObject.FindGameObjectWithTag("Evilstein").GetComponent<Evilstein>();
		
			switch (Game.stage)
			{
			case 0:
				SetPart(Part.p1o0a);
				break;
			case 1:
				SetPart(Part.p2o0);
				break;
			}
		
		// For the two opening stages, input is held by the dialogue lock, camera and picking are
		// off, and scream income is frozen. Later parts release each of these: p1o7b and p2o1
		// unlock accrual, and p1o8a and p2o3 re-enable the camera.
		if (Game.stage == 0 || Game.stage == 1)
		{
			Control.TryTakeLock(GUILock.dialogue);
			Control.control.cameraAndPickingEnabled = false;
			screamGroup.SetActive(false);
			Game.game.lockScreamAccrual = true;
		}
		
		
		PowerupButton.tutorialMode = (Game.game.isTutorial || Game.game.isTutorial2);
	}
	
	private void TextBig()
	{
		label.transform.localScale *= bigTextScale;
	}
	
	private void TextBigEnd()
	{
		label.transform.localScale /= bigTextScale;
	}
	
	/// <summary>
	/// Lowercases the text, swaps in the highlight markup, then walks it: a '[' jumps i to the
	/// matching ']' and adds the tag's length to color, and every other character records its
	/// position. Example: "[ff0000]ab[-]c" gives skips 8, 9, 13 and skipsLength 3. Lowercasing
	/// happens before the substitution, so "[HI]" also matches while the inserted tag keeps its
	/// case.
	/// </summary>
	private string ProcessText(string text)
	{
		text = text.ToLower().Replace("[hi]", hi);
		skips = new int[text.Length];
		skipsLength = 0;
		int color = 0;

		for (int i=0; i<text.Length; i++)
		{
			if (text[i] == '[')
			{
				for (int j=i+1; j<text.Length; j++)
				{
					if (text[j] == ']')
					{
						color += j-i+1;
						i = j;
						break;
					}
				}
			}
			else
			{
				skips[skipsLength] = skipsLength + color;
				skipsLength++;
			}
		}
		
		return text;
	}
	
	/// <summary>
	/// Shows the text at once; it still rebuilds skips, which replaces the offsets of any text
	/// being typed.
	/// </summary>
	private void Write(string text)
	{
		label.text = ProcessText(text);
	}
	
	/// <summary>
	/// Clears the label and starts typeTime at 0; Update's call to TypewriteContinue then reveals
	/// the stored text frame by frame.
	/// </summary>
	private void Typewrite(string text)
	{
		this.text = ProcessText(text);
		label.text = "";
		typeTime = 0;
		typing = true;
	}
	
	/// <summary>
	/// Computes the visible count before and after adding this frame's time, and rewrites the label
	/// only when the count changed. The label is cut just after visible character skips[i]. The
	/// second clamp keeps i valid once the count reaches skipsLength. Example: speed 20 with
	/// typeTime moving from 0.24 to 0.26 changes the count from 4 to 5. The result is also stored
	/// in typing, which Tapped and the p2o4 and p3o5 checks read. With no visible characters the
	/// count stays 0 and false comes back at once.
	/// </summary>
	private bool TypewriteContinue(float addTime=0)
	{
		if (typeTime >= 0)
		{
			int charIProcessedLastFrame = Mathf.Clamp((int)(typeCharSpeed*typeTime), 0, skipsLength);
			typeTime += Time.deltaTime + addTime;
			int charIProcessedThisFrame = Mathf.Clamp((int)(typeCharSpeed*typeTime), 0, skipsLength);
			
			if (charIProcessedThisFrame != charIProcessedLastFrame)
			{
				int i = Mathf.Clamp(charIProcessedThisFrame, 0, skipsLength-1);
				label.text = text.Substring(0, Mathf.Clamp(skips[i] + 1, 0, text.Length));
			}
			return typing = charIProcessedThisFrame < skipsLength;
		}
		else
		{
			return typing = false;
		}
	}
	
	/// <summary>
	/// The huge added time pushes the count straight to skipsLength in one call, so the label shows
	/// through the last visible character and typing becomes false.
	/// </summary>
	private void TypewriteSkip()
	{
		TypewriteContinue(999999);
	}
	
	/// <summary>
	/// A dir of 1 or -1 mirrors the dialogue group vertically. The label gets the same y-scale
	/// sign, which cancels the parent flip so the text reads upright, and its y position and the
	/// next indicator are mirrored to match. It uses the big zigzag, hides the head, plays the
	/// speech sound, and then starts typing. The label pivot is left unchanged, so a pivot set by
	/// FaceSay carries over.
	/// </summary>
	public void SpeechBubble(string text, float dir = 1, bool big = false)
	{
		Vector3 localScale = diaGroup.localScale;
		diaGroup.localScale = new Vector3(localScale.x, dir * Mathf.Abs(localScale.y), localScale.z);
		
		Vector3 pos = diaGroup.localPosition;
		pos.y = speechBubbleY;
		diaGroup.localPosition = pos;
		
		localScale = label.transform.localScale;
		label.transform.localScale = new Vector3(localScale.x, dir * Mathf.Abs(localScale.y), localScale.z);
		pos = label.transform.localPosition;
		
		pos.x = big ? bigX : smallX;
		pos.y = Mathf.Abs(pos.y) * dir;
		label.transform.localPosition = pos;
		
		zigBig.enabled = true;
		zigSmall.enabled = false;
		doombadHead.GetComponentInChildren<Renderer>().enabled = false;
		
		pos = speechNextPos;
		pos.y *= (dir == 1 ? 1 : -1);
		next.localPosition = pos;
		
		localScale = next.localScale;
		next.localScale = new Vector3(localScale.x, Mathf.Abs(localScale.y) * dir == 1 ? -1 : 1, localScale.z);
		next.gameObject.SetActive(false);
		
		label.lineWidth = speechBubbleMaxWidth;
		
		Speak();
		
		faceSay = false;
		Typewrite(text);
	}
	
	/// <summary>
	/// Forces the group and label upright, shows the small zigzag and the head, and pins the label
	/// to a fixed top-left-pivoted position with the narrower faceSayMaxWidth before speaking and
	/// typing.
	/// </summary>
	private void FaceSay(string text)
	{
		Vector3 localScale = diaGroup.localScale;
		diaGroup.localScale = new Vector3(localScale.x, Mathf.Abs(localScale.y), localScale.z);
		
		Vector3 pos = diaGroup.localPosition;
		pos.y = faceSayY;
		diaGroup.localPosition = pos;
		
		localScale = label.transform.localScale;
		label.transform.localScale = new Vector3(localScale.x, Mathf.Abs(localScale.y), localScale.z);
		
		zigBig.enabled = false;
		zigSmall.enabled = true;
		doombadHead.GetComponentInChildren<Renderer>().enabled = true;
		
		next.localPosition = faceSayNextPos;
		
		localScale = next.localScale;
		next.localScale = new Vector3(localScale.x, Mathf.Abs(localScale.y), localScale.z);
		next.gameObject.SetActive(false);
		
		label.pivot = UIWidget.Pivot.TopLeft;
		label.transform.localPosition = faceSayTextPos;
		label.lineWidth = faceSayMaxWidth;
		
		Speak();
		
		faceSay = true;
		Typewrite(text);
	}
	
	/// <summary>
	/// Runs the full FaceSay layout and then overwrites only the group's y, so the given y replaces
	/// faceSayY.
	/// </summary>
	public void FaceSayAt(string text, float y)
	{
		FaceSay(text);
		Vector3 pos = diaGroup.localPosition;
		pos.y = y;
		diaGroup.localPosition = pos;
	}

	/// <summary>
	/// Only starts the pop-down. Update hides the group and disables the label once that animation
	/// finishes, and p1o13 relies on label.enabled turning false.
	/// </summary>
	public void HideDialogue()
	{
		diaAnim.Play("Dialogue_PopDown");
		
		dialogueDismisser.SetActive(false);
	}
	
	/// <summary>
	/// Uses Jive to put the pop-down animation at its end instead of playing it.
	/// </summary>
	public void HideDialogueInstant()
	{
		Jive.PlayAnimationEnd(diaAnim, "Dialogue_PopDown");
		
		dialogueDismisser.SetActive(false);
	}
	
	/// <summary>
	/// Re-enables the label, which Update disabled after the last pop-down.
	/// </summary>
	public void ShowDialogue()
	{
		diaAnim.Play("Dialogue_PopUp");
		
		Jive.ShowUI(diaGroup, true);
		label.enabled = true;
		
		dialogueDismisser.SetActive(true);
	}
	
	private void Speak()
	{
		Audio.Play(speechSounds[(int)speech]);
	}
	
	/// <summary>
	/// The arrow's y scale gets the sign of -dir; PulseArrows reads that sign so the bob follows
	/// the way the arrow faces.
	/// </summary>
	private void ShowArrowBasic(float dir)
	{
		arrow1.GetComponent<UISprite>().enabled = true;
		
		Vector3 localScale = arrow1.localScale;
		localScale.y = Mathf.Abs(localScale.y) * dir * -1;
		arrow1.localScale = localScale;
	}
	
	/// <summary>
	/// The result is the midpoint of the two centres, shifted by the average of their half-heights:
	/// above them for dir -1 and below for dir 1. Example: centres at y 0 and 100 with extents 10
	/// and 30 and dir -1 give (0 + 100 + 40) * 0.5 = 70.
	/// </summary>
	public void ShowArrowBetween(UIWidget widget1, UIWidget widget2, float dir)
	{
		ShowArrowBasic(dir);
		
		Bounds b1 = NGUIMath.CalculateAbsoluteWidgetBounds(widget1.transform);
		Bounds b2 = NGUIMath.CalculateAbsoluteWidgetBounds(widget2.transform);
		
		arrow1.parent.position = (b1.center + b2.center + new Vector3(0, (b1.extents.y + b2.extents.y) * -1 * dir, 0)) * 0.5f;
	}
	
	/// <summary>
	/// For dir -1 the arrow's parent sits on the widget's top edge; for dir 1 it sits on the bottom
	/// edge.
	/// </summary>
	public void ShowArrow(UIWidget widget, float dir)
	{
		ShowArrowBasic(dir);
		
		Bounds b = NGUIMath.CalculateAbsoluteWidgetBounds(widget.transform);
		arrow1.parent.position = b.center + new Vector3(0, b.extents.y * -dir, 0);
	}
	
	/// <summary>
	/// Converts the world point into panel-local space, because the arrow's parent is a UI object.
	/// </summary>
	private void ShowArrow(Vector3 worldPos, float dir)
	{
		ShowArrowBasic(dir);
		arrow1.parent.localPosition = Jive.WorldToPanel(worldPos);
	}
	
	private void ShowArrow(Coords coords, float dir)
	{
		Vector3 worldPos = Castle.GetFloorCenter(coords);
		
		ShowArrow(worldPos, dir);
	}
	
	public void HideArrow()
	{
		arrow1.GetComponent<UISprite>().enabled = false;
	}
	
	/// <summary>
	/// Returns the first child of that trap's shelf group that carries a UISprite, or null if there
	/// is none. Callers pass the result straight to ShowArrow.
	/// </summary>
	private UIWidget GetTrapIcon(TrapType type)
	{
		Transform shelf = GameObject.FindGameObjectWithTag("TrapShelf").GetComponent<TrapShelf>().GetTrapParent(type);
		
		foreach (Transform t in shelf)
		{
			UISprite ret = t.GetComponent<UISprite>();
			
			if (ret)
			{
				return ret;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Moves arrow1 inside its parent, so the bob adds to whatever position ShowArrow gave the
	/// parent.
	/// </summary>
	private void PulseArrows()
	{
		float pulse = Jive.Pulse(speedPulseArrow, 0, highOffsetArrow);
		
		Vector3 pos = arrow1.localPosition;
		pos.y = Mathf.Sign(arrow1.localScale.y) * pulse;
		arrow1.localPosition = pos;
	}
	
	/// <summary>
	/// A tap counts on release: touched was latched in Update and the finger is now up. While text
	/// is still typing, that release finishes the text instead, so a second tap is needed to
	/// proceed. Once typing is done, every call shows the next indicator.
	/// </summary>
	public bool Tapped()
	{
		if (!typing)
		{
			next.gameObject.SetActive(true);
		}
		
		if (!Touches.touching && touched)
		{
			touched = false;
			
			if (typing)
			{
				TypewriteSkip();
			}
			else
			{
				Audio.Play(proceedClip);
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Latches a tap from outside the touch path; the next Tapped call consumes it.
	/// </summary>
	public static void Tap()
	{
		tutorial.touched = true;
	}
	
	/// <summary>
	/// Relies on enum declaration order: the next declared value's setup runs. Recede does the same
	/// toward the previous value.
	/// </summary>
	public void Proceed()
	{
		SetPart(part + 1);
	}
	
	private void Recede()
	{
		SetPart(part - 1);
	}
	
	private void Timer(float time)
	{
		this.time = time;
	}
	
	/// <summary>
	/// True only on the frame the countdown crosses from positive to zero or below, so it fires
	/// once. It never fires if Timer was not called after SetPart reset time to 0. Example:
	/// Timer(1.2) with 0.5 s frames gives 0.7, 0.2, -0.3, so it is true on the third frame.
	/// </summary>
	private bool TimerDone()
	{
		float old = time;
		time -= Time.deltaTime;
		return old > 0 && time <= 0;
	}
	
	/// <summary>
	/// Declaration order is the tutorial sequence, because Proceed and Recede add or subtract one,
	/// and MustPlaceTrap steps back to the previous value. Reordering or inserting values changes
	/// which setup runs next. The c-prefixed parts are left only through partReturn.
	/// </summary>
	public enum Part
	{
		none,
		
		cDoor,
		cLadder,
		cTrap,
		cOutside,
		
		p1o0a,
		p1o0b,
		p1o1,
		p1o2,
		p1o3,
		p1o4a,
		p1o4b,
		p1o5,
		p1o6,
		p1o7a,
		p1o7b,
		p1o8a,
		p1o8b,
		p1o8e0,
		p1o8e1,
		p1o9,
		p1o10,
		p1o11,
		p1o12,
		p1o13,
		p1end,
		
		p2o0,
		p2o1,
		p2o2,
		p2o3,
		p2o4,
		p2o5,
		p2o6,
		p2o7,
		p2end,
		
		p3obegin,
		p3o0,
		p3o1,
		p3o2,
		p3o3,
		p3o4,
		p3o5,
		p3o6,
		p3end,
		
		p4obegin,
		p4o0,
		p4o1,
		p4o2,
		p4o3,
		p4end,
		
		p5obegin,
		p5o0a,
		p5o0b,
		p5o1,
		p5o2,
		p5o3a,
		p5o3b,
		p5o4,
		p5o5,
		p5end,
		
		p16obegin,
		p16oend,
		
		p31obegin,
		p31oend,
		
		p41obegin,
		p41oend,
	}
	
	private bool typing = false;
	/// <summary>
	/// Set in p1o2 once the shocked line appears, so taps before then cannot advance.
	/// </summary>
	private bool ready;
	
	private float time;
	
	/// <summary>
	/// Clears all per-part state first: the timer, the typewriter, ready, the latched tap and the
	/// last placement result. This stops a stale tap or placement result from triggering the new
	/// part's exit check. Each case holds setup only; the exit conditions live in Update.
	/// </summary>
	public void SetPart(Part part)
	{
		this.part = part;
		
		time = 0;
		typeTime = -1;
		ready = false;
		touched = false;
		Construct.placementResult = Construct.PlacementResult.none;
		
		switch (part)
		{
		// Each c-prefixed part takes the dialogue lock and nags with the angry sound;
		// TrapPlacementFailureUpdate leaves it on a tap.
		case Part.cDoor:
			ShowDialogue();
			Control.TryTakeLock(GUILock.dialogue);
			speech = Speech.angry;
			FaceSay(door);
			speech = Speech.normal;
			break;
		case Part.cLadder:
			ShowDialogue();
			Control.TryTakeLock(GUILock.dialogue);
			speech = Speech.angry;
			FaceSay(ladder);
			speech = Speech.normal;
			break;
		case Part.cTrap:
			ShowDialogue();
			Control.TryTakeLock(GUILock.dialogue);
			speech = Speech.angry;
			FaceSay(trap);
			speech = Speech.normal;
			break;
		case Part.cOutside:
			ShowDialogue();
			Control.TryTakeLock(GUILock.dialogue);
			speech = Speech.angry;
			FaceSay(outside);
			speech = Speech.normal;
			break;
		case Part.p1o0a:
			nightHeaderGroup.SetActive(false);
			Jive.PlayAnimationEnd(trapShelf.animation, "TrapShelf_Shop_Disable");
			
			ShowDialogue();
			SpeechBubble("啊，我的最喜欢的邪恶周一！", -1);
			break;
		case Part.p1o0b:
			// Update proceeds when this 1.2 s timer runs out.
			Timer(1.2f);
			HideDialogue();
			FrontDoor fd = GameObject.FindGameObjectWithTag("FrontDoor").GetComponent<FrontDoor>();
			Audio.Play(fd.doorRattle);
			// The door's rattle clip is cleared after it plays here.
			fd.doorRattle = null;
			break;
		case Part.p1o1:
			ShowDialogue();
			SpeechBubble("是谁在轻叩我的房门！……难道是那些拿着小饼干不自量力的小家伙们？！", -1);
			knight1.gameObject.SetActive(true);
			knight2.gameObject.SetActive(true);
			knight1.Go();
			knight2.Go();
			break;
		case Part.p1o2:
			HideDialogue();
			Control.control.Focus(1, false);
			
			Timer(1);
			break;
		case Part.p1o3:
			TextBigEnd();
			SpeechBubble("一定想要来救他们可怜的公主，毋庸置疑……真是讨厌！", 1);
			break;
		case Part.p1o4a:
			shocked = false;
			HideDialogue();
			LightFlicker.Flicker();
			Timer(2);
			break;
		case Part.p1o4b:
			ShowDialogue();
			
			FaceSay(
				"恶魔！执行我的命令：去[hi]捡起[-]那个地刺陷阱。");
			// The shelf is switched to tutorial mode only while its shop-enable animation is not
			// enabled. The same guard appears in p1o10, p2o1, p3o2, p4o0 and p5o0b.
			if (!trapShelf.animation["TrapShelf_Shop_Enable"].enabled)
			{
				trapShelf.ToggleTrap(TrapType.Spikes);
				trapShelf.ToTutorial();
				garbageCan.gameObject.SetActive(false);
			}
			ShowArrow(GetTrapIcon(TrapType.Spikes), -1);
			
			Control.ClearLock();
			
			break;
		case Part.p1o5:
			FaceSay(
				"[hi]点击[-]城堡里的[hi]空地[-]摆放陷阱。快快摆！");
				
			ShowArrow(new Coords(4, 0), -1);
			break;
		case Part.p1o6:
			HideArrow();
			FaceSay(
				"干得好。你可以[hi]点击或拖拽[-]陷阱放在城堡里。摆放另一个陷阱吧。");
			break;
		case Part.p1o7a:
			FaceSay(
				"恶魔！我的叫声机器可以让公主几秒钟[hi]尖叫[-]一次，公主的叫声可以转化为资源来强化我们的城堡。");
			
			ShowArrow(new Coords(2, 1), 1);
			// The lock held while the player reads is cleared in p1o8a.
			Control.TryTakeLock(GUILock.dialogue);
			break;
		case Part.p1o7b:
			screamGroup.SetActive(true);
			screamGroup.animation.Play("TopRightScreamShekellGroup_Shop_Enable");
			// Starts the enable animation and sets its time to a fixed point in the clip instead
			// of playing from the start.
			screamGroup.animation["TopRightScreamShekellGroup_Shop_Enable"].time = 0.8333333f;
			// Of the counters, only the scream counter stays visible.
			screamGroup.transform.Find("EvilnessAnchor/EvilnessCounter").gameObject.SetActive(false);
			screamGroup.transform.Find("EvilnessAnchor/EvilnessIcon").gameObject.SetActive(false);
			screamGroup.transform.Find("ShekelAnchor/ShekelCounter").gameObject.SetActive(false);
			screamGroup.transform.Find("ShekelAnchor/ShekelIcon").gameObject.SetActive(false);

			HideArrow();
			ShowArrow(screamGroup.transform.Find("ScreamAnchor/ScreamCounter").GetComponent<UIWidget>(), 1);
			
			FaceSay(
				"你需要更多的资源来不停建造陷阱。在右上角可以查看你的资源数量。");
			
			// Scream income is unlocked here; Update then waits for screamsInternal to rise above
			// zero before a tap counts.
			Game.game.lockScreamAccrual = false;
			Game.game.state = Game.State.playing;
			break;
		case Part.p1o8a:
			HideDialogue();
			HideArrow();
			
			// Door health and knight1 damage are both set to 5, and knight2 holds until the 6 s
			// timer releases it. The part ends when knight2's health reaches zero.
			Attackable fatt = GameObject.FindGameObjectWithTag("FrontDoor").GetComponent<Attackable>();
			fatt.healthNow = 5;
			
			knight1.damage = 5;
			knight2.Wait();
			Timer(6);
			
			Control.control.cameraAndPickingEnabled = true;
			
			Control.ClearLock();
			break;
		case Part.p1o8b:
			ShowDialogue();
			
			FaceSay(
				"愚蠢的众生！那家伙掉了一个[hi]资（jie）源（cao）[-]，[hi]点击[-]收集起来。");
			// Points at the first pickup only; Update proceeds once no pickups remain.
			ShowArrow(GameObject.FindGameObjectsWithTag("ScreamPickup")[0].transform.position, -1);
			break;
		case Part.p1o8e0:
			FaceSay(
				"如果脑子坏掉的你改变主意想要移除一个陷阱，[hi]点击那个垃圾桶[-]。试试！");
			garbageCan.gameObject.SetActive(true);
			
			Transform spriteDummy = garbageCan.transform.Find("SpriteDummy");
			spriteDummy.gameObject.SetActive(true);
			ShowArrow(spriteDummy.GetComponent<UIWidget>(), -1);
			// Spikes stay locked on the shelf during the removal lesson and are unlocked again in
			// p1o9.
			trapShelf.GetTrap(TrapType.Spikes).locked = true;
			break;
		case Part.p1o8e1:
			FaceSay("现在点击你想移除的陷阱。这样也可以返还一个资源。");
			ShowArrow(FindTrapCoords(), -1);
			break;
		case Part.p1o9:
			ShowDialogue();
			HideArrow();
			
			FaceSay(
				"恶魔！我想你已经准备好第二个陷阱……");
			Jive.PlayAnimationEnd(garbageCan.animation, "close");
			
			trapShelf.GetTrap(TrapType.Spikes).locked = false;
			
			trapShelf.ToResults();
			break;
		case Part.p1o10:
			ShowDialogue();
			
			FaceSay(
				"连弩提供远程攻击！试着摆放一个在前门的另一端。");
			if (!trapShelf.animation["TrapShelf_Shop_Enable"].enabled)
			{
				trapShelf.GetTrap(TrapType.Spikes).locked = true;
					
				trapShelf.ToggleTrap(TrapType.Crossbow);
				trapShelf.ToTutorial();
			}
			ShowArrow(GetTrapIcon(TrapType.Crossbow), -1);
			break;
		case Part.p1o11:
			HideDialogue();
			// Walks left from (7,0) to the first empty cell so the arrow never points at an
			// occupied space.
			ShowArrow(FindTrapFreeCoords(new Coords(7, 0)), -1);
			break;
		case Part.p1o12:
			HideArrow();
			
			trapShelf.GetTrap(TrapType.Spikes).locked = false;
			
			// Starts the first wave from controller 0. While it runs, Update kills left-moving
			// characters at (2,0), and WaveComplete advances the part.
			spawnController = sceneMeta.GetActiveController(0);
			spawnController.Begin();
			spawnController.nerfEnemies = true;
			break;
		case Part.p1o13:
			Control.TryTakeLock(GUILock.dialogue);
			
			stein.Play(Evilstein.State.evilLaugh1);
			Audio.Play(Audio.audioIns.night1Intro);
			lightning.SetActive(true);
			Control.control.Focus(3, true);
			break;
		case Part.p1end:
			// The two taught traps are granted as purchases when stage one ends.
			TrapMeta.Purchase(TrapType.Spikes);
			TrapMeta.Purchase(TrapType.Crossbow);
			HideDialogue();
			break;
		case Part.p2o0:
			nightHeaderGroup.SetActive(false);
			trapShelf.HideInstant();
			ShowDialogue();
			SpeechBubble("这些傻瓜会再回来的。毋庸置疑……我们需要加速资源的生产！", -1);
			break;
		case Part.p2o1:
			ShowDialogue();
			FaceSay(
				"资源制造器可以生产额外的资源！远离入口摆放，这样英雄不容易破坏他们。");
			if (!trapShelf.animation["TrapShelf_Shop_Enable"].enabled)
			{
				trapShelf.ToggleTrap(TrapType.Spikes);
				trapShelf.GetTrap(TrapType.Spikes).locked = true;
				
				trapShelf.ToggleTrap(TrapType.Crossbow);
				trapShelf.GetTrap(TrapType.Crossbow).locked = true;
				
				trapShelf.ToggleTrap(TrapType.Generator);
					
				trapShelf.ToTutorial();
			}
			ShowArrow(GetTrapIcon(TrapType.Generator), -1);
			HideArrow();
			Control.control.Focus(1, false);
			Control.ClearLock();
			
			Game.game.lockScreamAccrual = false;
			Game.game.state = Game.State.playing;
			
			LightFlicker.Flicker();
			break;
		case Part.p2o2:
			HideDialogue();
			HideArrow();
			ShowArrow(new Coords(7, 0), -1);
			break;
		case Part.p2o3:
			trapShelf.GetTrap(TrapType.Spikes).locked = false;
			trapShelf.GetTrap(TrapType.Crossbow).locked = false;
			HideArrow();
			spawnController = sceneMeta.GetActiveController(1);
			spawnController.Begin();
			// The door cannot fall during the stage2ShieldTime countdown; p2o6 sets it back to 5
			// and makes the princess shield very durable.
			GameObject.FindGameObjectWithTag("FrontDoor").GetComponent<Attackable>().healthNow = 999999999f;
			Timer(stage2ShieldTime);
			Control.control.cameraAndPickingEnabled = true;
			break;
		case Part.p2o4:
			ShowDialogue();
			FaceSayAt(
				"不要让这些穿着破铜烂甲的傀儡抓住公主！使用我的一个秘密武器去拯救她！", faceSayYLow);
			PreparePowerupImperative();
			break;
		case Part.p2o5:
			SetPowerupImperative("BtnPrincessShield");
			break;
		case Part.p2o6:
			RemovePowerupImperative();
			// Reuses the controller started in p2o3.
			spawnController.NextWave();
			GameObject.FindGameObjectWithTag("FrontDoor").GetComponent<Attackable>().healthNow = 5;
			GameObject.FindGameObjectWithTag("PrincessShield").GetComponent<Attackable>().healthNow = 9999999f;
			break;
		case Part.p2o7:
			ShowDialogue();
			Control.TryTakeLock(GUILock.dialogue);
			FaceSay(
				"啊，真是开心，我在折磨人方面的造化之深没有浪费！");
			stein.Play(Evilstein.State.happyWin1);
			Control.control.Focus(3, true);
			break;
		case Part.p2end:
			TrapMeta.Purchase(TrapType.Generator);
			HideDialogue();
			break;
		case Part.p3o0:
			ShowDialogue();
			Control.TryTakeLock(GUILock.dialogue);
			SpeechBubble("这些公主叫声给我省了一大笔支出。让我们继续革新！", 1);
			break;
		case Part.p3o1:
			HideDialogue();
			Game.AddPlayableFloor();
			Timer(stage3AddTime);
			break;
		case Part.p3o2:
			ShowDialogue();
			FaceSay(
				"酸液滴头是一种天花板类陷阱。试着把它安装在那个梯子的上面。");
			if (!trapShelf.animation["TrapShelf_Shop_Enable"].enabled)
			{
				trapShelf.LockExcept(TrapType.AcidDripper, true);
				trapShelf.ToTutorial();
			}
			ShowArrow(GetTrapIcon(TrapType.AcidDripper), -1);
			screamGroup.animation.Play("TopRightScreamShekellGroup_Shop_Enable");
			Control.control.Focus(1, false);
			Control.ClearLock();
			
			break;
		case Part.p3o3:
			HideDialogue();
			ShowArrow(new Coords(4, 2), 1);
			break;
		case Part.p3o4:
			HideArrow();
			trapShelf.LockAll(false);
			// With shelf traps unlocked, the night begins and the stage3DoomsdayTime countdown
			// leads to the doomsday prompt.
			game.Begin3();
			Timer(stage3DoomsdayTime);
			return;
		case Part.p3o5:
			ShowDialogue();
			FaceSay(
				"嗯，又是英雄入侵！让我们消灭这些害虫；点击使用世界末日导弹！");
			PreparePowerupImperative();
			break;
		case Part.p3o6:
			SetPowerupImperative("BtnDoomsday");
			break;
		case Part.p3end:
			RemovePowerupImperative();
			break;
		case Part.p4o0:
			ShowDialogue();
			FaceSay(
				"和普通的陷阱不同。佣兵是可移动的而且不会占用空间，你可以派遣他们到任何地方！");
			if (!trapShelf.animation["TrapShelf_Shop_Enable"].enabled)
			{
				trapShelf.LockExcept(TrapType.Minion, true);
				trapShelf.ToTutorial();
			}
			ShowArrow(GetTrapIcon(TrapType.Minion), -1);
			screamGroup.animation.Play("TopRightScreamShekellGroup_Shop_Enable");
			Control.control.Focus(1, false);
			Control.ClearLock();
			break;
		case Part.p4o1:
			HideDialogue();
			ShowArrow(new Coords(4, 0), -1);
			break;
		case Part.p4o2:
			HideArrow();
			trapShelf.LockAll(false);
			Game.game.BeginWaveMeter();
			game.Begin3();
			Timer(stage4MegaScreamTime);
			// The door is kept alive during the stage4MegaScreamTime countdown; p4end sets it back
			// to 5.
			GameObject.FindGameObjectWithTag("FrontDoor").GetComponent<Attackable>().healthNow = 999999999f;
			break;
		case Part.p4o3:
			ShowDialogue();
			
			FaceSayAt(
				"这个强力道具重置了所有陷阱的冷却时间，而且下一次建造陷阱将不消耗资源。试试！", faceSayYMid);
			
			powerupTray.gameObject.SetActive(true);
			PowerupButton.activeGroup = true;
			powerupTray.Play("PowerUpShelf_Enable");
			// Only the mega scream button is left unlocked; Update keeps an arrow on it and
			// PowerupUsed advances.
			powerupTray.transform.Find("BtnDoomsday").GetComponent<PowerupButton>().locked = true;
			powerupTray.transform.Find("BtnPrincessShield").GetComponent<PowerupButton>().locked = true;
			break;
		case Part.p4end:
			HideDialogueInstant();
			HideArrow();
			GameObject.FindGameObjectWithTag("FrontDoor").GetComponent<Attackable>().healthNow = 5;
			break;
		case Part.p5o0a:
			Timer(stage5InitialTime);
			break;
		case Part.p5o0b:
			ShowDialogue();
			FaceSay(
				"恶魔，打好钻孔，你懂的，把大秤砣安装在城堡里。");
			if (!trapShelf.animation["TrapShelf_Shop_Enable"].enabled)
			{
				trapShelf.LockExcept(TrapType.Stomper, true);
				trapShelf.ToTutorial();
			}
			ShowArrow(GetTrapIcon(TrapType.Stomper), -1);
			screamGroup.animation.Play("TopRightScreamShekellGroup_Shop_Enable");
			Control.control.Focus(1, false);
			Control.ClearLock();
			break;
		case Part.p5o1:
			HideDialogue();
			ShowArrow(new Coords(3, 1), -1);
			break;
		case Part.p5o2:
			ShowDialogue();
			FaceSay(
				"当你点击手动陷阱时，陷阱释放，但是需要时间恢复才能再次攻击。试着点击它！");
			// The arrow goes to the first trap found, which Update checks as a ceiling-mounted
			// stomper.
			ShowArrow(FindTrapCoords(), 1);
			Control.control.cameraAndPickingEnabled = true;
			Game.game.state = Game.State.playing;
			break;
		case Part.p5o3a:
			FaceSay(
				"现在，等待完美的时刻，当英雄靠近时……bam!!");
			HideArrow();
			break;
		case Part.p5o3b:
			HideDialogue();
			
			// Turning tutorialMode off and opening the full tray hands normal play back for the
			// rest of the night.
			PowerupButton.tutorialMode = false;
			powerupTray.gameObject.SetActive(true);
			powerupTray.Play("PowerUpShelf_Enable");
			trapShelf.LockAll(false);
			Game.game.BeginWaveMeter();
			game.Begin3();
			
			Control.ClearLock();
			break;
		case Part.p5o4:
			// No setup: WaveComplete sets this part's timer after calling Proceed.
			break;
		case Part.p5o5:
			ShowDialogue();
			FaceSay(
				"你可以上下滑动屏幕侦查每一个楼层！");
			break;
		case Part.p5end:
			HideDialogue();
			break;
		
		case Part.p16obegin:
			ShowDialogue();
			SpeechBubble("或许一个更高的塔可以结束这些不速之客的造访。来吧，英雄！", -1);
			break;
		case Part.p16oend:
			HideDialogue();
			// The story parts for stages 16, 31 and 41 show one line and then report completion
			// when it ends.
			Game.ReportStoryDone();
			break;
		
		case Part.p31obegin:
			ShowDialogue();
			SpeechBubble("英雄，英雄，到处都是英雄！我再也受不了了！我要带你去地下城，公主！", -1);
			break;
		case Part.p31oend:
			HideDialogue();
			Game.ReportStoryDone();
			break;
		
		case Part.p41obegin:
			ShowDialogue();
			SpeechBubble("恶魔，我们的假日城堡免费奉送一个额外公主！好赞哦！", -1);
			break;
		case Part.p41oend:
			HideDialogue();
			Game.ReportStoryDone();
			break;
		}
	}
	
	/// <summary>
	/// The order per frame is: pulse the arrow, latch the touch, advance the typewriter and talk
	/// animation, advance the dialogue animation states, run the nag timer, and then run the
	/// current part's exit check.
	/// </summary>
	private void Update()
	{
		PulseArrows();
		
		touched = touched || Touches.touching;
		
		if (Touches.touching)
		{
			failTimer = 0;
		}
		
		// The typewriter advances only here, so text stays frozen while the Evilstein state is
		// shock or evilLaugh1.
		if (stein.state != Evilstein.State.shock &&
			stein.state != Evilstein.State.evilLaugh1)
		{
			if (TypewriteContinue())
			{
				doombadHead.Play("talk");
				stein.PlayContinuous(shocked ?
					Evilstein.State.talkShocked : 
					Evilstein.State.talk);
			}
			else
			{
				doombadHead.Stop();
				doombadHead.Play("idle");
				
				if (stein.state == Evilstein.State.talk)
				{
					stein.PlayContinuous(Evilstein.State.idle);
				}
				if (stein.state == Evilstein.State.talkShocked)
				{
					// In p1o2 the shocked line ends in the shock pose instead of idle.
					stein.PlayContinuous(
						part == Part.p1o2 ? 
						Evilstein.State.shock :
						Evilstein.State.idle);
				}
			}
		}
		
		if (Jive.IsFinished(diaAnim["Dialogue_PopUp"]))
		{
			diaAnim.Play("Dialogue_idle");
		}
		// Once pop-down finishes, this runs every frame: the group stays hidden and the label
		// stays disabled until ShowDialogue.
		if (Jive.IsFinished(diaAnim["Dialogue_PopDown"]))
		{
			Jive.ShowUI(diaGroup, false);
			label.enabled = false;
		}
		
		// The nag timer is set by TrapPlacedInternal; a touch zeroes it, so the nag hides on the
		// same frame.
		if (fail)
		{
			failTimer -= Time.deltaTime;
			if (failTimer <= 0)
			{
				HideDialogue();
				fail = false;
			}
		}

		switch (part)
		{
		case Part.cDoor:
			TrapPlacementFailureUpdate();
			break;
		case Part.cLadder:
			TrapPlacementFailureUpdate();
			break;
		case Part.cTrap:
			TrapPlacementFailureUpdate();
			break;
		case Part.cOutside:
			TrapPlacementFailureUpdate();
			break;
		
		case Part.p1o0a:
			if (Tapped())
			{
				Proceed();
			}
			break;
		case Part.p1o0b:
			if (TimerDone())
			{
				Proceed();
			}
			break;
		case Part.p1o1:
			if (Tapped())
			{
				Proceed();
			}
			break;
		case Part.p1o2:
			if (TimerDone())
			{
				// Runs once when the timer fires: the enlarged shocked bubble appears, and ready
				// lets a later tap advance.
				ShowDialogue();
				TextBig();
				shocked = true;
				speech = Speech.shock;
				SpeechBubble("[hi] 英-英雄？！[-]", 1, true);
				speech = Speech.normal;
				ready = true;
				stein.Play(Evilstein.State.shock);
			}
			if (Tapped() && ready)
			{
				Proceed();
			}
			break;
		case Part.p1o3:
			if (Tapped())
			{
				Proceed();
			}
			break;
		case Part.p1o4a:
			if (TimerDone())
			{
				Proceed();
			}
			break;
		case Part.p1o4b:
			// Re-placed every frame so the arrow follows the trap icon.
			ShowArrow(GetTrapIcon(TrapType.Spikes), -1);
			if (SelectedTrapIcon.AnySelected())
			{
				Proceed();
			}
			break;
		case Part.p1o5:
			MustPlaceTrap();
			break;
		case Part.p1o6:
			TrapPlacementResult(Part.p1o6);
			break;
		case Part.p1o7a:
			if (Tapped())
			{
				Proceed();
			}
			break;
		case Part.p1o7b:
			ShowArrow(screamGroup.transform.Find("ScreamAnchor/ScreamCounter").GetComponent<UIWidget>(), 1);
			if (Tapped() && Game.game.screamsInternal > 0)
			{
				Proceed();
			}
			break;
		case Part.p1o8a:
			if (TimerDone())
			{
				knight2.Go();
			}
			
			// The step ends only when knight2 dies, so the player's traps have to kill it.
			if (knight2.GetComponent<Attackable>().healthNow <= 0)
			{
				Proceed();
			}
			break;
		case Part.p1o8b:
			if (GameObject.FindGameObjectsWithTag("ScreamPickup").Length == 0)
			{
				Proceed();
			}
			break;
		case Part.p1o8e0:
			if (garbageCan.open)
			{
				Proceed();
			}
			break;
		// When the garbage can closes, exactly one pickup in the scene counts as success; anything
		// else steps back to p1o8e0 and repeats the lesson.
		case Part.p1o8e1:
			if (!garbageCan.open)
			{
				if (GameObject.FindGameObjectsWithTag("ScreamPickup").Length == 1)
				{
					Proceed();
				}
				else
				{
					Recede();
				}
			}
			break;
		case Part.p1o9:
			if (Tapped())
			{
				Proceed();
			}
			break;
		case Part.p1o10:
			ShowArrow(GetTrapIcon(TrapType.Crossbow), -1);
			if (SelectedTrapIcon.AnySelected())
			{
				Proceed();
			}
			break;
		case Part.p1o11:
			MustPlaceTrap();
			break;
		case Part.p1o12:
			// During the first wave, any character at (2,0) with a negative x velocity is killed
			// outright by a 999999 hit.
			foreach (Character c in CharMap.GetCharacters(new Coords(2, 0)))
			{
				if (Mathf.Sign(c.rigidbody.velocity.x) == -1)
				{
					c.GetComponent<Attackable>().Hit(999999, gameObject, 0, true);
				}
			}
			
			break;
		case Part.p1o13:
			// The closing line appears once the laugh is over and the dialogue has finished
			// hiding. ShowDialogue re-enables the label, so this fires only once.
			if (stein.state != Evilstein.State.evilLaugh1
				&& !label.enabled)
			{
				ShowDialogue();
				FaceSay("跟Evilstein博士好好学着点！！！做坏人没有什么不好！");
			}
			
			if (Tapped())
			{
				game.win = true;
				game.EndNight();
				Proceed();
			}

			break;
		case Part.p1end:
			break;
		
		case Part.p2o0:
			if (Tapped())
			{
				screamGroup.SetActive(true);
				screamGroup.animation.Play("TopRightScreamShekellGroup_Shop_Enable");
				Proceed();
			}
			break;
		case Part.p2o1:
			ShowArrow(GetTrapIcon(TrapType.Generator), -1);
			if (SelectedTrapIcon.AnySelected())
			{
				Proceed();
			}
			break;
		case Part.p2o2:
			MustPlaceTrap();
			break;
		case Part.p2o3:
			if (TimerDone())
			{
				Proceed();
			} 
			break;
		case Part.p2o4:
			// Advances with no tap once the tray has finished sliding in and the line is fully
			// typed.
			if (Jive.IsFinished(powerupTray["PowerUpShelf_Enable"]) && !typing)
			{
				Proceed();
			}
			break;
		case Part.p2o5:
			break;
		case Part.p2o6:
			break;
		case Part.p2o7:
			if (Tapped())
			{
				game.win = true;
				game.EndNight();
				Proceed();
			}
			break;
		case Part.p2end:
			break;
		
		case Part.p3obegin:
			// Each begin part waits for camera focus 1 before teaching starts.
			if (Control.control.GetFocus() == 1)
			{
				Proceed();
			}
			break;
		
		case Part.p3o0:
			if (Tapped())
			{
				Proceed();
			}
			break;
		case Part.p3o1:
			if (TimerDone())
			{
				Proceed();
			}
			break;
		case Part.p3o2:
			ShowArrow(GetTrapIcon(TrapType.AcidDripper), -1);
			if (SelectedTrapIcon.AnySelected())
			{
				Proceed();
			}
			break;
		case Part.p3o3:
			MustPlaceTrap();
			break;
		case Part.p3o4:
			if (TimerDone())
			{
				Proceed();
			}
			break;
		case Part.p3o5:
			if (Jive.IsFinished(powerupTray["PowerUpShelf_Enable"]) && !typing)
			{
				Proceed();
			}
			break;
		case Part.p3o6:
			Transform doomsdayButton = powerupTray.transform.Find("BtnDoomsday");
			ShowArrow(doomsdayButton.GetComponent<UIWidget>(), 1);
			break;
		case Part.p3end:
			break;
		
		case Part.p4obegin:
			if (Control.control.GetFocus() == 1)
			{
				Proceed();
			}
			break;
		case Part.p4o0:
			ShowArrow(GetTrapIcon(TrapType.Minion), -1);
			if (SelectedTrapIcon.AnySelected())
			{
				Proceed();
			}
			break;
		
		case Part.p4o1:
			MustPlaceMinion();
			break;
		case Part.p4o2:
			if (TimerDone())
			{
				Proceed();
			}
			break;
		case Part.p4o3:
			Transform megaScreamButton = powerupTray.transform.Find("BtnMegaScream");
			ShowArrow(megaScreamButton.GetComponent<UIWidget>(), 1);
			break;
		case Part.p4end:
			break;

		case Part.p5obegin:
			if (Control.control.GetFocus() == 1)
			{
				Proceed();
			}
			break;
		case Part.p5o0a:
			if (TimerDone())
			{
				Proceed();
			}
			break;
		case Part.p5o0b:
			ShowArrow(GetTrapIcon(TrapType.Stomper), -1);
			if (SelectedTrapIcon.AnySelected())
			{
				Proceed();
			}
			break;
		case Part.p5o1:
			MustPlaceTrap();
			break;
		case Part.p5o2:
			ShowArrow(FindTrapCoords(), 1);
			// Advances once the player has triggered the stomper, detected by its cooldown.
			if (Castle.GetConstruct(FindTrapCoords(), VerticalPlacement.ceiling)
				.GetComponent<Stomper>().InCooldown())
			{
				Proceed();
			}
			break;
		case Part.p5o3a:
			if (Tapped())
			{
				Proceed();
			}
			break;
		case Part.p5o3b:
			break;
		case Part.p5o4:
			if (TimerDone())
			{
				Proceed();
			}
			break;
		case Part.p5o5:
				// Advances as soon as the focus is anything but 4.
				if (Control.control.GetFocus() != 4)
				{
					Proceed();
				}
			break;
		case Part.p5end:
			break;
		
		
		case Part.p16obegin:
			if (Tapped())
			{
				Proceed();
			}
			break;
		case Part.p16oend:
			break;
		
		case Part.p31obegin:
			if (Tapped())
			{
				Proceed();
			}
			break;
		case Part.p31oend:
			break;
		
		case Part.p41obegin:
			if (Tapped())
			{
				Proceed();
			}
			break;
		case Part.p41oend:
			break;
		}
	}
	
	public static void TrapPlaced()
	{
		tutorial.TrapPlacedInternal();
	}
	
	/// <summary>
	/// Nags only outside the placement-teaching parts, which handle results themselves through
	/// MustPlaceTrap and TrapPlacementResult. Success and none produce no nag. Setting fail lets
	/// Update hide the nag when failTimer runs out or a touch lands.
	/// </summary>
	private void TrapPlacedInternal()
	{
		if (Construct.placementResult != Construct.PlacementResult.success &&
			Construct.placementResult != Construct.PlacementResult.none &&
			part != Part.p1o5 &&
			part != Part.p1o6 &&
			part != Part.p1o11 &&
			part != Part.p2o2 &&
			part != Part.p3o3 &&
			part != Part.p5o1)
		{
			fail = true;
			failTimer = trapPlacementFailureTime;
			
			string text = null;
			
			switch (Construct.placementResult)
			{
			case Construct.PlacementResult.scream:
				text = scream;
				break;
			case Construct.PlacementResult.door:
				text = door;
				break;
			case Construct.PlacementResult.window:
				text = window;
				break;
			case Construct.PlacementResult.ladder:
				text = ladder;
				break;
			case Construct.PlacementResult.trap:
				text = trap;
				break;
			case Construct.PlacementResult.outside:
				text = outside;
				break;
			case Construct.PlacementResult.gap:
				text = gap;
				break;
			case Construct.PlacementResult.trapDoor:
				text = trapDoor;
				break;
			case Construct.PlacementResult.minionMax: // Minion.Tick reports a full floor with minionMax
			case Construct.PlacementResult.minion:
				text = minion;
				break;
			case Construct.PlacementResult.sparkMinionMax: // and too many spark minions with sparkMinionMax
			case Construct.PlacementResult.spark:
				text = spark;
				break;
			case Construct.PlacementResult.sparkLadderTop:
				text = sparkLadderTop;
				break;
			case Construct.PlacementResult.boulder:
				text = boulder;
				break;
			case Construct.PlacementResult.goo:
				text = goo;
				break;
			}
			
			Debug.Log("EVILSTEIN NAG SCREEN OF " + text);

			ShowDialogue();
			speech = Speech.angry;
			FaceSay(text);
			speech = Speech.normal;

		}
	}
	
	private Part part;
	/// <summary>
	/// The part to return to when a c-prefixed part is dismissed; TrapPlacementResult sets it.
	/// </summary>
	private Part partReturn;
	
	/// <summary>
	/// Locks everything but the dialogue: camera and picking, the shelf, and all three powerup
	/// buttons. It also cancels any drag and hides the garbage can and pause button.
	/// SetPowerupImperative then unlocks one button.
	/// </summary>
	private void PreparePowerupImperative()
	{
		Control.TryTakeLock(GUILock.dialogue);
		Control.control.Focus(1, false);
		Control.control.cameraAndPickingEnabled = false;
		
		powerupTray.gameObject.SetActive(true);
		PowerupButton.activeGroup = true;
		powerupTray.Play("PowerUpShelf_Enable");
		
		powerupTray.transform.Find("BtnPrincessShield").GetComponent<PowerupButton>().locked = true;
		powerupTray.transform.Find("BtnDoomsday").GetComponent<PowerupButton>().locked = true;
		powerupTray.transform.Find("BtnMegaScream").GetComponent<PowerupButton>().locked = true;
		
		trapShelf.LockAll(true);
		
		Construct.CancelDrag();
		garbageCan.Close();
		garbageCan.gameObject.SetActive(false);
		pauseButton.gameObject.SetActive(false);
	}
	
	private void SetPowerupImperative(string buttonName)
	{
		// Freezes game time and adds ForceAnimate to the dialogue object while the player is made
		// to press the named button.
		Time.timeScale = 0;
		
		diaAnim.gameObject.AddComponent<ForceAnimate>();
		powerupTray.transform.Find(buttonName).GetComponent<PowerupButton>().locked = false;
		ShowArrow(powerupTray.transform.Find(buttonName).GetComponent<UIWidget>(), 1);
	}
	
	/// <summary>
	/// Reverses PreparePowerupImperative, hides the dialogue and arrow at once, and removes the
	/// ForceAnimate component added by SetPowerupImperative.
	/// </summary>
	private void RemovePowerupImperative()
	{
		Control.ClearLock();
		
		Control.control.cameraAndPickingEnabled = true;
		
		trapShelf.LockAll(false);
		
		garbageCan.gameObject.SetActive(true);
		pauseButton.gameObject.SetActive(true);
		
		HideDialogueInstant();
		HideArrow();
		
		Destroy(diaAnim.gameObject.GetComponent<ForceAnimate>());
	}
	
	/// <summary>
	/// Because of short-circuiting, placement results are examined only once no icon is selected
	/// and no finger is down. If there is no result then, the player dropped the selection, so the
	/// part steps back to the selection step. The previous part is also the return target, so a
	/// failed placement lands on that step too.
	/// </summary>
	private void MustPlaceTrap()
	{
		if (!SelectedTrapIcon.AnySelected() && 
			!Touches.touching && 
			!TrapPlacementResult(part - 1))
		{
			Recede();
		}
	}
	
	/// <summary>
	/// After release and deselection, any Minion in the scene counts as success; otherwise the part
	/// steps back to minion selection.
	/// </summary>
	private void MustPlaceMinion()
	{
		if (!SelectedTrapIcon.AnySelected() && 
			!Touches.touching)
		{
			if (FindObjectOfType(typeof(Minion)) != null)
			{
				Proceed();
			}
			else
			{
				Recede();
			}
		}
	}
	
	/// <summary>
	/// Returns false only when no placement happened. Success proceeds. Door, ladder, trap and
	/// outside failures jump to their c-prefixed part. Other failure kinds only record partReturn,
	/// yet still return true, so MustPlaceTrap does not step back.
	/// </summary>
	private bool TrapPlacementResult(Part partReturn)
	{
		if (Construct.placementResult == Construct.PlacementResult.success)
		{
			Proceed();
		}
		else if (Construct.placementResult != Construct.PlacementResult.none)
		{
			this.partReturn = partReturn;
			switch (Construct.placementResult)
			{
			case Construct.PlacementResult.door:
				SetPart(Part.cDoor);
				break;
			case Construct.PlacementResult.ladder:
				SetPart(Part.cLadder);
				break;
			case Construct.PlacementResult.trap:
				SetPart(Part.cTrap);
				break;
			case Construct.PlacementResult.outside:
				SetPart(Part.cOutside);
				break;
			}
		}
		else
		{
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// The tap clears the dialogue lock and re-enters partReturn, which runs that part's setup
	/// again.
	/// </summary>
	private void TrapPlacementFailureUpdate()
	{
		if (Tapped())
		{
			Control.ClearLock();
			SetPart(partReturn);
		}
	}
	
	/// <summary>
	/// Scans floor by floor, left to right, and returns the first construct on the trap layer. If
	/// none is found it returns Coords.zero, the same value as a trap at (0,0).
	/// </summary>
	private Coords FindTrapCoords()
	{
		for (int j = 0; j < Castle.floors; j++)
		{
			for (int i = 0; i < Castle.spaces; i++)
			{
				Coords c = new Coords(i, j);
				Construct cn = Castle.GetConstruct(c);
				if (cn && cn.gameObject.layer == Layers.trap)
				{
					return c;
				}
			}
		}
		
		return Coords.zero;
	}
	
	/// <summary>
	/// Steps left until an empty cell or the floor start. Example: from (7,0) with cells 7 and 6
	/// filled and 5 empty, it returns (5,0). If every cell is filled, x ends one below the floor
	/// start.
	/// </summary>
	private Coords FindTrapFreeCoords(Coords from)
	{
		while (from.x >= Castle.GetFloorStart(from.y))
		{
			if (!Castle.GetConstruct(from))
			{
				break;
			}
			from.x--;
		}
		
		return from;
	}
	
	/// <summary>
	/// Each listed part waits for the wave to finish. For p5o3b the Timer call must come after
	/// Proceed, because SetPart zeroes time.
	/// </summary>
	public void WaveComplete()
	{
		switch (part)
		{
		case Part.p1o12:
			Proceed();
			break;
		case Part.p2o6:
			Proceed();
			break;
		case Part.p5o3b:
			Proceed();
			Timer(stage5CameraTime);
			break;
		}
	}
	
	/// <summary>
	/// Advances the three parts that wait for their powerup button to be used; calls in other parts
	/// are ignored.
	/// </summary>
	public void PowerupUsed()
	{
		switch (part)
		{
		case Part.p2o5:
			Proceed();
			break;
		case Part.p3o6:
			Proceed();
			break;
		case Part.p4o3:
			Proceed();
			break;
		}
	}
}
