/*
 * Lays out and runs the trap shelf: a left part, one tile per extra slot, a right part and an
 * add-slot button, laid out left to right. traps holds the equipped icons in shelf order, at most
 * spaces of them, chosen through ToggleTrap or Randomize. ToGame and ToShop reparent icons onto
 * the shelf during its animations, and Update detaches them when the enable animation finishes.
 * Slot count and last loadout are static, so they survive scene reloads; only spaces is persisted.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TrapShelf : MonoBehaviour {
	public bool equipping = true;
	
	public Transform lPart;
	public Transform rPart;
	public const int spacesInitial = 4;			// 初始时陷阱架上的卡槽数量
	/// <summary>
	/// Static so the slot count outlives scene reloads; Read, Write and ResetData change it.
	/// </summary>
	public static int spaces = spacesInitial;
	public float overlap = 0.01f;				// Layout盒子之间的重合量
	public static readonly int[] upgradeCosts = new int[] {0, 750, 1500, 2000};
												// 陷阱架增加卡槽的价格
	
	public Transform[] tiles;					// 二号盒子，为每一个Space
	public Transform addSpaceButton;
	public float addSpaceButtonOffset;
	float lPartLeftAlign;						// lPart 保持真正的左边
	public float lPartLeftAlignTight;			// 当 tight 时，lPart左侧真正对齐
	public static bool isTight {				// 当有足够空间激活时是真的
		get {
			// Tight layout applies on non-wide screens with 7 or more slots.
			return !ResolutionAdjust.isWide && spaces >= 7;
		}
	}
	public static int upgradeCost {
		get {
			// Indexed by slots beyond the first four; e.g. with 5 slots, spaces-spacesInitial is
			// 1, giving 750.
			return upgradeCosts[spaces-spacesInitial];
		}
	}
	const int trapsMax = 8;
	List<DragIcon> traps = new List<DragIcon>(trapsMax);
	
	public Transform lIconPlace;
	public Transform rIconPlace;
	public Transform bottomLeftAnchor;
	
	void Start() {
		lPartLeftAlign = lPart.localPosition.x;

		// Every icon is first parked off-screen, so only equipped ones end up visible.
		foreach (DragIcon icon in trapsAll) {
			icon.RestAt(new Vector3(0, -300, 0));
		}
		
		SetSpaces(spaces);
		
		// Outside the tutorials, the loadout saved by Save is restored by toggling each type back
		// on.
		if (!Game.game.isTutorial && !Game.game.isTutorial2) {
			for (int i=0; i<trapTypes.Count; i++) {
				ToggleTrap(trapTypes[i]);
			}
		}
	}
	
	void SetXPos(Transform t, float x) {
		Vector3 position = t.position;
		t.position = new Vector3(x, position.y, position.z);
	}
	
	public void LayOut() {
		// Icons are placed at equal steps from lIconPlace, using the offset between the two anchor
		// places as the step.
		Vector3 spacing = rIconPlace.transform.position - lIconPlace.transform.position;
		for (int i=0; i<traps.Count; i++) {
			traps[i].RestAt(lIconPlace.transform.position + i*spacing);
		}
	}
	
	public void AddSpace() {
		spaces += 1;
		SetSpaces(spaces);
		Challenge.ReportTrapShelfAdd ();
		Persistent.Save();
	}
	
	public static bool canAddSpace {
		get {
			// Caps at trapsMax slots, and the first extra slot is refused before stage 7.
			return spaces < trapsMax && !(spaces == spacesInitial && Game.stage < 7);
		}
	}
	
	public void SetSpaces(int spaces, bool center = false) {
		TrapShelf.spaces = spaces;
		
		if (center) {
			Vector3 v = rIconPlace.transform.position - lIconPlace.transform.position;
			// Centring puts the first icon place at -(spaces-1)/2 steps, so icons straddle world x
			// 0; e.g. 5 slots with step 0.2 put it at -0.4. lPart moves by the difference.
			float lIconPlaceFirstX = -((spaces-1)/2f) * v.x;
			float dist = lIconPlaceFirstX - lIconPlace.transform.position.x;
			lPart.position += new Vector3(dist, 0f, 0f);
		}
		else {
			Vector3 localPosition = lPart.localPosition;
			localPosition.x = isTight ? lPartLeftAlignTight : lPartLeftAlign;
			lPart.localPosition = localPosition;
		}

		float left = lPart.RightBound();
		// One tile is shown per slot beyond the initial four, and unused tiles are hidden.
		int activeTiles = spaces - spacesInitial;
		
		for (int i=0; i<activeTiles; i++) {
			Transform tile = tiles[i];
			tile.GetComponent<UISprite>().enabled = true;
			SetXPos(tile, left);
			// Each tile starts at the previous right edge less overlap, so neighbouring boxes
			// overlap slightly and leave no gap.
			left = tile.RightBound() - overlap;
		}
		for (int i=activeTiles; i<tiles.Length; i++) {
			tiles[i].GetComponent<UISprite>().enabled = false;
		}
		
		SetXPos(rPart, left);
		
		SetXPos(addSpaceButton, rPart.RightBound() + addSpaceButtonOffset*Jive.uiPixelsToUnit);
		
		// The garbage can is snapped back to its anchor on every layout pass.
		garbageCan.transform.position = garbageCanPlace.position;
		
		LayOut();
	}
	
	public DragIcon[] trapsAll;
	public bool random;
	public AudioClip randomizeClip;
	
	public void Refresh() {
		foreach (DragIcon icon in trapsAll)
		{
			icon.Refresh();
			icon.SetRandom(random);
		}
	}
	
	public TrapType TrapTypeAt(int i) {
		return traps[i].type;
	}
	
	public bool Contains(TrapType type) {
		foreach (DragIcon icon in traps) {
			if (icon.type == type) 
				return true;
		}
		return false;
	}
	
	public Transform GetTrapParent(TrapType type) {
		foreach (DragIcon icon in traps) {
			if (icon.type == type) {
				return icon.transform.parent;
			}
		}
		return null;
	}
	
	public DragIcon GetTrap(TrapType type) {
		foreach (DragIcon icon in traps) {
			if (icon.type == type) {
				return icon;
			}
		}
		return null;
	}
	
	static List<TrapType> trapTypes = new List<TrapType>();

	public bool ToggleTrap(TrapType type) {
		// Toggling a type that is already equipped removes it, or clears the whole randomized
		// loadout if random is set.
		for (int i=0; i<traps.Count; i++) {
			if (TrapTypeAt(i) == type) {
				if (random) {
					Unrandomize();
					return false;
				}

				traps[i].animation.Play("disable");
				// The other icons are nudged only when the removed one was not last, since only
				// then do they shift.
				if (i != traps.Count-1) {
					for (int j=0; j<traps.Count; j++) {
						if (j != i) {
							Animation animation = traps[j].animation;
							animation.Stop();
							animation.Play("nudge");
						}
					}
				}
				
				traps.RemoveAt(i);
				LayOut();
				return false;
			}
		}
		
		// Adding fails silently once the shelf is full.
		if (traps.Count >= spaces)
			return false;
		
		// trapsAll must be indexed by TrapType value.
		DragIcon icon = trapsAll[(int)type];
		traps.Add(icon);
		LayOut();
		icon.SetActive(true);
		icon.animation.Play("enable");
		
		return true;
	}
	
	void RemoveAll() {
		for (int i=0; i<traps.Count; i++) {
			traps[i].RestAt(new Vector3(0, -300, 0));
		}
		traps.Clear();
	}
	
	public void LockExcept(TrapType type, bool lockOn) {
		// Leaves the given type unlocked and sets every other icon's lock.
		foreach (DragIcon icon in traps) {
			if (icon.type != type) {
				icon.locked = lockOn;
			}
		}
	}
	
	public void LockAll(bool lockOn) {
		foreach (DragIcon icon in traps) {
			icon.locked = lockOn;
			if (lockOn)
				icon.Deselect();
		}
	}
	
	const float proportionDamagingForRandomize = 0.6f;
	public void Randomize() {
		Audio.Play(randomizeClip);
		
		random = true;
		RemoveAll();
		
		// Builds lists of owned damaging and owned non-damaging traps and reorders each at random,
		// then equips a split weighted toward damaging traps.
		List<TrapType> damaging = new List<TrapType>();
		List<TrapType> peaceful = new List<TrapType>();

		for (int i=0; i<TrapMeta.countTraps; i++) {
			TrapType type = (TrapType)i;
			if (TrapMeta.IsPurchased(type) && TrapMeta.DoesDamage(type)) {
				damaging.Add(type);
			}
		}
		int maxPeaceful = 0;
		for (int i=0; i<TrapMeta.countTraps; i++) {
			TrapType type = (TrapType)i;
			if (TrapMeta.IsPurchased(type) && !TrapMeta.DoesDamage(type)) {
				peaceful.Add(type);
				maxPeaceful++;
			}
		}
		
		Jive.RandomReorder(damaging);
		Jive.RandomReorder(peaceful);
		
		// With 6 slots and enough of both kinds: minPeaceful = round(2.4) = 2, minDamaging =
		// max(4, round(3.6)) = 4. If only 3 damaging traps are owned, that becomes 3 damaging plus
		// up to 3 peaceful.
		int minPeaceful = Mathf.Min(maxPeaceful, Mathf.RoundToInt(spaces*(1f-proportionDamagingForRandomize)));
		int minDamaging = Mathf.Max(spaces-minPeaceful, Mathf.RoundToInt(spaces*proportionDamagingForRandomize));
		// Never more damaging traps than are owned; peaceful ones fill the rest of the shelf.
		if (minDamaging > damaging.Count) { minDamaging = damaging.Count; minPeaceful = Mathf.Min(peaceful.Count, spaces-minDamaging); }
		
		int deficit = minDamaging+minPeaceful - (damaging.Count+peaceful.Count);
		if (deficit>0) {
			while (deficit>0) {
				if (minDamaging<damaging.Count) {
					minDamaging++;
					deficit--;
				}
				else
					break;
			}
			while (deficit>0) {
				if (minPeaceful<peaceful.Count) {
					minPeaceful++;
					deficit--;
				}
				else
					break;
			}
		}
		
		// random is already true here, but RemoveAll emptied the shelf and each type appears once,
		// so each call takes ToggleTrap's add path, which stops once the shelf is full.
		for (int i=0; i<minDamaging; i++) {
			ToggleTrap(damaging[i]);
		}
		
		for (int i=0; i<minPeaceful; i++) {
			ToggleTrap(peaceful[i]);
		}
		
		Refresh();
	}
	
	void UnveilRandomIcons() {
		// Clears random just for the Refresh call so icons drop their random look, then restores
		// the flag.
		if (random) {
			random = false;
			Refresh();
			random = true;
		}
	}
	
	public int Count {
		get {
			return traps.Count;
		}
	}
	
	void Unrandomize() {
		UnveilRandomIcons();
		
		random = false;
		RemoveAll();
	}
	
	public void DragResetAll() {
		foreach (DragIcon icon in traps) {
			icon.dragging = false;
		}
	}
	
	public float iPadScale = 1f;
	/// <summary>
	/// Leaving the shop: icons get fresh cooldowns and are reparented onto the shelf while the hide
	/// animation plays. Update then finishes the transition.
	/// </summary>
	public void ToGame() {
		UnveilRandomIcons();
		
		equipping = false;
		
		addSpaceButton.gameObject.SetActive(false);

		pauseButton.SetActive(true);
		garbageCan.SetActive(true);

		foreach (DragIcon icon in traps) {
			icon.ResetCooldown();
		}
		AttachTrapIcons();
		animation.Play("TrapShelf_Shop_Disable");
		
		// toGameReturn defaults to replaying the enable animation; ToTutorial2 overrides it after
		// this call.
		toGame = true;
		toGameReturn = true;
	}
	
	public void ToResults() {
		equipping = true;
		
		pauseButton.SetActive(false);
		garbageCan.SetActive(false);
		
		foreach (DragIcon icon in traps) {
			icon.draggable = false;
		}
		
		AttachTrapIcons();
		
		animation.Play("TrapShelf_Shop_Disable");
	}
	
	bool toGame;
	bool toGameReturn = true;
	public void ToTutorial() {
		// The tutorial centres the shelf and shows it again at once.
		SetSpaces(spaces, true);
		ToGame();
		Refresh();
		animation.Play("TrapShelf_Shop_Enable");
	}
	
	public void ToTutorial2() {
		ToGame();
		toGameReturn = false;
	}
	
	void Update() {
		// Two-stage transition. After the hide animation, the shelf is recentred and, unless
		// toGameReturn is false, the enable animation is played. After the enable animation, the
		// icons are detached to the bottom-left anchor and made draggable.
		if (toGame) {
			if (animation["TrapShelf_Shop_Disable"].IsFinished()) {
				SetSpaces(spaces, center:true);
				animation["TrapShelf_Shop_Disable"].enabled = false;
				if (toGameReturn)
					animation.Play("TrapShelf_Shop_Enable");
			}
			if (animation["TrapShelf_Shop_Enable"].IsFinished()) {
				DetachTrapIcons();
				foreach (DragIcon icon in traps) {
					icon.draggable = true;
				}
				SetSpaces(spaces, center:true);
				toGame = false;
			}
		}
	}
	
	public void ToShop() {
		SetSpaces(spaces);
		// The add-slot button is shown only while below trapsMax.
		if (spaces < trapsMax)
			addSpaceButton.gameObject.SetActive(true);
		AttachTrapIcons();
		animation.Play("TrapShelf_Shop_Enable");
	}
	
	public void HideInstant() {
		ToResults();
		AnimationState anim = animation["TrapShelf_Shop_Disable"];
		// Jumps the hide animation to its last frame so the shelf disappears without playing it.
		anim.time = anim.length;
	}
	
	public bool isFull {
		get {
			return traps.Count == spaces;
		}
	}
	public bool isReady {
		get {
			// Ready when full, or when at least four traps are equipped.
			return isFull || traps.Count >= 4;
		}
	}
	
	void AttachTrapIcons() {
		LayOut();
		foreach (DragIcon icon in traps) {
			icon.draggable = false;
			// Moving each icon's great-grandparent under the shelf makes icons follow the shelf's
			// animations; DetachTrapIcons moves them back out.
			icon.transform.parent.parent.parent = transform;
		}
	}
	
	void DetachTrapIcons() {
		foreach (DragIcon icon in traps) {
			icon.transform.parent.parent.parent = bottomLeftAnchor;
		}
	}
	
	public IEnumerator<DragIcon> GetEnumerator() {
		foreach (DragIcon x in traps) {
			yield return x;
		}
	}
	
	public static void Clear() {
		trapTypes.Clear();
	}
	
	public static void Save() {
		// Snapshots the equipped types into the static list that Start replays.
		Clear();
		TrapShelf ts = Jive.trapShelf;
		foreach (DragIcon icon in ts.traps) {
			trapTypes.Add(icon.type);
		}
	}
	
	public static void Read(System.IO.BinaryReader r) {
		// Only the slot count is persisted here; the loadout stays in memory.
		TrapShelf.spaces = r.ReadInt32();
	}
	
	public static void Write(System.IO.BinaryWriter w) {
		w.Write(TrapShelf.spaces);
	}
	
	public static void ResetData() {
		TrapShelf.spaces = spacesInitial;
	}
	
	public GameObject garbageCan;
	public Transform garbageCanPlace;
	public GameObject pauseButton;
	public Transform pauseButtonPlace;
}
