/*
 * Displays one carousel entry, either a trap or a night-skip choice, and turns taps on it into
 * actions. Refresh copies the trap's upgrade graphic, lock, price and shelf state into the entry's
 * sprites; Scroller.Refresh calls it after state changes. Update tints the entry every frame
 * according to whether the carousel focuses it and whether the trap is owned. Presses go to
 * Scroller, which decides whether a release counts as a tap. A tap on an unfocused entry scrolls
 * to it, and a tap on the focused entry calls Equip.
 */
using System;
using UnityEngine;

public class ScrollIcon : MonoBehaviour
{
	private const float dim = 0.7f;

	private const float dimmer = 0.5f;

	/// <summary>
	/// Gray tints with alpha kept at 1: 0.7 for dimmed and 0.5 for dimmer.
	/// </summary>
	private static Color dimColor = new Color(dim, dim, dim, 1f);

	private static Color dimmerColor = new Color(dimmer, dimmer, dimmer, 1f);

	public TrapType type;

	public int skipToLevel;

	public UISprite back;

	public UISprite icon;

	public UISprite name;

	public UISprite lvl;

	public UISprite lockChains;

	public UISprite lockGold;

	public UILabel cost;

	public UISprite shekel;

	public UISprite iconAdd;

	public GameObject canAfford;

	public UISprite e1;

	public UISprite e2;

	private readonly Vector3 canAffordPos = new Vector3(268f, 248f, 0f);

	private readonly Vector3 e1Pos = new Vector3(0f, 57f, 0f);

	private readonly Vector3 e2Pos = new Vector3(0.5f, 66.5f, 0f);

	/// <summary>
	/// A positive skipToLevel makes this a night-skip entry, and Refresh then leaves its sprites
	/// untouched.
	/// </summary>
	private bool isSkip
	{
		get
		{
			return this.skipToLevel > 0;
		}
	}

	private static Vector3 touchDown;

	private void Start()
	{
		// These fixed local positions are applied at start and override the scene layout.
		this.canAfford.transform.localPosition = this.canAffordPos;
		this.e1.transform.localPosition = this.e1Pos;
		this.e2.transform.localPosition = this.e2Pos;
	}

	public void Enable(bool enable)
	{
		base.enabled = enable;
	}

	private void OnPress(bool isDown)
	{
		if (isDown)
		{
			Scroller.Drag();
		}
		else if (Scroller.CanTap())
		{
			// The carousel slot is this object's grandparent, which is the transform Scroller
			// keeps in its icons array.
			if (Scroller.IsFocused(base.transform.parent.parent))
			{
				this.Equip();
			}
			else
			{
				Scroller.FocusOn(base.transform.parent.parent);
			}
		}
	}

	public void Refresh()
	{
		if (!this.isSkip)
		{
			int graphicLevel = TrapMeta.GetGraphicLevel(this.type);
			if (graphicLevel != 0)
			{
				UIAtlas atlas = this.icon.atlas;
				string spriteName = this.icon.spriteName;
				// Cuts the name right after the last "image", because the replace path below
				// renames the icon itself. For example, "trap_image_upgrade1_replace" at graphic
				// level 2 becomes "trap_image" and then "trap_image_upgrade2".
				int imageIndex = this.icon.spriteName.LastIndexOf("image");
				if (imageIndex + 5 < spriteName.Length)
				{
					spriteName = spriteName.Remove(imageIndex + 5);
				}
				string upgradeName = spriteName + "_upgrade" + graphicLevel;
				string addonName = upgradeName + "_addon";
				// If the atlas has an addon sprite and an addon slot exists, the addon is layered
				// over the unchanged base icon. Otherwise the base icon is swapped for the
				// "_replace" sprite.
				UIAtlas.Sprite sprite = atlas.GetSprite(addonName);
				if (this.iconAdd != null && sprite != null)
				{
					this.iconAdd.spriteName = addonName;
					this.iconAdd.enabled = true;
					this.iconAdd.MakePixelPerfect();
				}
				else
				{
					this.icon.spriteName = upgradeName + "_replace";
					if (this.iconAdd)
					{
						this.iconAdd.enabled = false;
					}
					this.icon.MakePixelPerfect();
				}
			}
			bool isLocked = TrapMeta.IsLocked(this.type);
			if (isLocked)
			{
				this.name.enabled = false;
				this.lvl.enabled = false;
				this.lockChains.enabled = true;
				// The gold lock is only switched on here. Unlocking is the path that clears it.
				if (TrapMeta.GetLockTier(this.type) == LockTier.gold)
				{
					this.lockGold.enabled = true;
				}
			}
			else
			{
				this.name.enabled = true;
				this.lvl.enabled = true;
				this.lockChains.enabled = false;
				this.lockGold.enabled = false;
			}
			// Owned and locked entries show a level box numbered upgrade level plus one, so level
			// 0 shows levelbox1. Unowned, unlocked entries show the price and the buy chain
			// instead.
			if (TrapMeta.IsPurchased(this.type) || isLocked)
			{
				this.cost.enabled = false;
				this.shekel.enabled = false;
				this.lvl.spriteName = "menus_shop_trapbanner_levelbox" + (TrapMeta.GetUpgradeLevel(this.type) + 1);
				this.lvl.MakePixelPerfect();
			}
			else
			{
				this.cost.text = string.Empty + TrapMeta.GetPurchaseCost(this.type);
				this.cost.enabled = true;
				this.shekel.enabled = true;
				this.lvl.spriteName = "menus_shop_trapbanner_buychain";
				this.lvl.MakePixelPerfect();
			}
			// e1 and e2 are enabled only when the shelf holds this trap and is not in random mode.
			if (Jive.trapShelf.Contains(this.type) && !Jive.trapShelf.random)
			{
				this.e1.enabled = true;
				this.e2.enabled = true;
			}
			else
			{
				this.e1.enabled = false;
				this.e2.enabled = false;
			}
			if (isLocked)
			{
				this.canAfford.SetActive(false);
			}
			else
			{
				// Shown only for an unowned trap whose cost fits the decoded shekel balance.
				this.canAfford.SetActive(!TrapMeta.IsPurchased(this.type) && TrapMeta.GetPurchaseCost(this.type) <= globalData.Decryptionnum(Game.shekels));
			}
		}
	}

	private void Update()
	{
		// Focused owned or skip entries are fully bright, and focused unowned entries dim only the
		// background. Unfocused entries dim to 0.7, or to 0.5 if unowned.
		if (Scroller.IsFocused(base.transform.parent.parent))
		{
			if (this.isSkip || TrapMeta.IsPurchased(this.type))
			{
				this.Bright();
			}
			else
			{
				this.DimOnlyBack();
			}
		}
		else if (this.isSkip || TrapMeta.IsPurchased(this.type))
		{
			this.Dim();
		}
		else
		{
			this.Dimmer();
		}
		// Runs after the tint, so a locked icon is black every frame whatever its focus.
		if (TrapMeta.IsLocked(this.type))
		{
			this.icon.color = Color.black;
		}
	}

	public void Equip()
	{
		// Choosing a skip entry sets the starting night. Removing the skip tab also switches the
		// carousel back to the auto category.
		if (this.isSkip)
		{
			(UnityEngine.Object.FindObjectOfType(typeof(Scroller)) as Scroller).DestroySkipTab();
			Game.game.nightStart = this.skipToLevel;
		}
		else if (TrapMeta.IsPurchased(this.type))
		{
			// ToggleTrap's result picks the feedback: true plays the equip sound and bounces the
			// focused slot, false plays the unequip sound.
			if (Jive.trapShelf.ToggleTrap(this.type))
			{
				Audio.Play(Audio.audioIns.equip);
				(UnityEngine.Object.FindObjectOfType(typeof(Scroller)) as Scroller).Bounce();
			}
			else
			{
				Audio.Play(Audio.audioIns.unequip);
			}
			Scroller.Refresh();
		}
		else
		{
			// An unowned trap is handed to the unlock button found by tag, as if that button had
			// been clicked.
			GameObject.FindGameObjectWithTag("UpgradeUnlockButton").GetComponent<UpgradeUnlockButton>().OnClick();
		}
	}

	private void Bright()
	{
		this.back.color = Color.white;
		this.icon.color = Color.white;
		if (this.iconAdd)
		{
			this.iconAdd.color = Color.white;
		}
		this.name.color = Color.white;
		this.lvl.color = Color.white;
		this.lockChains.color = Color.white;
		this.lockGold.color = Color.white;
	}

	private void DimOnlyBack()
	{
		this.back.color = ScrollIcon.dimmerColor;
		this.icon.color = Color.white;
		if (this.iconAdd)
		{
			this.iconAdd.color = Color.white;
		}
		this.name.color = Color.white;
		this.lvl.color = Color.white;
		this.lockChains.color = Color.white;
		this.lockGold.color = Color.white;
	}

	private void Dim()
	{
		this.back.color = ScrollIcon.dimColor;
		this.icon.color = ScrollIcon.dimColor;
		if (this.iconAdd)
		{
			this.iconAdd.color = ScrollIcon.dimColor;
		}
		this.name.color = ScrollIcon.dimColor;
		this.lvl.color = ScrollIcon.dimColor;
		this.lockChains.color = ScrollIcon.dimColor;
		this.lockGold.color = ScrollIcon.dimColor;
	}

	private void Dimmer()
	{
		this.back.color = ScrollIcon.dimmerColor;
		this.icon.color = ScrollIcon.dimmerColor;
		if (this.iconAdd)
		{
			this.iconAdd.color = ScrollIcon.dimmerColor;
		}
		this.name.color = ScrollIcon.dimmerColor;
		this.lvl.color = ScrollIcon.dimmerColor;
		this.lockChains.color = ScrollIcon.dimmerColor;
		this.lockGold.color = ScrollIcon.dimmerColor;
	}
}
