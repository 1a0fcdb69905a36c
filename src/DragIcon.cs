using UnityEngine;

/// <summary>
/// A trap's icon on the shelf. In the night a press selects it (when it is off cooldown and its
/// scream cost can be paid) and the trap or minion is made and lifted once the finger is over the
/// castle, by dragging there or by tapping the castle after tapping the icon; Bought pays for it
/// when it is placed. In the shop a click takes the trap off the shelf.
/// </summary>
public class DragIcon : MonoBehaviour {
	public TrapType type;
	public bool locked;
	[HideInInspector] public bool draggable;
	[HideInInspector] public bool dragging;
	
	public UISprite icon;
	public UISprite randomIcon; // shown instead of the trap on a randomised shelf
	public UILabel cost;
	
	static readonly Color dimColor = new Color(0.5f, 0.5f, 0.5f, 1f);
	float cooldownNow;
	
	static DragIcon lifting;
	static GameObject liftedTrap;
	
	Transform root {
		get {
			return transform.parent.parent.parent;
		}
	}
	
	public void RestAt(Vector3 worldPos) {
		root.position = worldPos;
	}
	
	public void SetActive(bool active) {
		root.gameObject.SetActive(active);
		if (active)
			Refresh();
	}
	
	public void Refresh() {
		cost.text = "" + TrapMeta.costScreams[(int)type];
	}
	
	public void SetRandom(bool random) {
		randomIcon.enabled = random;
		icon.enabled = !random;
	}
	
	public void ResetCooldown() {
		cooldownNow = 0;
	}
	
	public void Deselect() {
		dragging = false;
		if (SelectedTrapIcon.IsSelected(this))
			SelectedTrapIcon.Hide();
	}
	
	bool ready {
		get {
			return cooldownNow <= 0 &&
				(Game.screams >= TrapMeta.costScreams[(int)type] || MegaScream.megaScream.active);
		}
	}
	
	void OnPress(bool pressed) {
		if (!pressed) {
			dragging = false;
			return;
		}
		if (!draggable || locked)
			return;
		if (!ready) {
			Audio.Play(Audio.audioIns.cantAfford);
			animation.Play("nudge");
			return;
		}
		Audio.Play(Audio.audioIns.shelfSelect);
		SelectedTrapIcon.Show(this);
		dragging = true;
	}
	
	void OnClick() {
		if (Jive.trapShelf.equipping && !draggable && !locked) {
			Jive.trapShelf.ToggleTrap(type);
			Audio.Play(Audio.audioIns.unequip);
			Scroller.Refresh();
		}
	}
	
	void Update() {
		cooldownNow -= Time.deltaTime;
		icon.color = ready ? Color.white : dimColor;
		if (SelectedTrapIcon.IsSelected(this) && !liftedTrap &&
			Touches.touching && Touches.firstTouchPosition.y >= Control.deadzone) {
			Lift();
		}
	}
	
	void Lift() {
		lifting = this;
		if (type == TrapType.SparkMinion) {
			// A spark is dragged as its minion, which becomes the trap when it lands (Minion).
			liftedTrap = Instantiate(Protos.sparkMinion.gameObject) as GameObject;
			liftedTrap.SetActive(true);
		} else
			liftedTrap = TrapMeta.Instantiate(type);
		Minion minion = liftedTrap.GetComponent<Minion>();
		if (minion)
			Minion.Lift(minion);
		else
			Construct.Lift(liftedTrap.GetComponent<Construct>());
	}
	
	/// <summary>
	/// The lifted trap was placed: its screams are paid (nothing while a mega scream is active,
	/// which it uses up), its cooldown starts and the icon is deselected.
	/// </summary>
	public static void Bought() {
		DragIcon icon = lifting;
		lifting = null;
		liftedTrap = null;
		if (MegaScream.megaScream.active)
			MegaScream.megaScream.active = false;
		else
			Game.screams -= TrapMeta.costScreams[(int)icon.type];
		icon.cooldownNow = TrapMeta.cooldowns[(int)icon.type];
		icon.Deselect();
	}
}
