/*
 * Drives the shop of the Game scene through its own UI and checks the results in TrapMeta, the
 * trap shelf and the popup. Open builds a CastleFixture for a stage, assembles the shop objects
 * inside Host.BuildScene, switches the shelf to shop mode and steps once. Each test then sets the
 * balance through Shekels, brings a card to the centre with FocusOn, and presses buttons with
 * Click or Tap. Every action goes through Host messages followed by a Step or RunFor, so state is
 * read only after the scene has run.
 */
using UnityEngine;
using Xunit;
using static CastleFixture;

// Job 11: the shop of the Game scene (the host's part: the trap scroller with one card per trap
// by category, the unlock/equip and upgrade buttons under it, the shelf-slot buttons, the popup
// found by its referrer, the randomize button), opened as Game does: metagame root on, shelf to shop.
public class ShopTests
{
    /// <summary>
    /// These arrays give the cards of each scroller category, in order. FocusOn searches only the
    /// category the scroller currently shows, so a trap must be in the list of the shown category
    /// before it can be focused.
    /// </summary>
    static readonly TrapType[] autoTraps = {
        TrapType.AC, TrapType.AcidDripper, TrapType.Buzzsaw, TrapType.Crossbow, TrapType.DecoyPrincess,
        TrapType.FireballCannon, TrapType.Generator, TrapType.Laser, TrapType.Spikes, TrapType.Tentacles,
        TrapType.TeslaCoil, TrapType.ToxicVent, TrapType.TrapDoor, TrapType.Treadmill };
    static readonly TrapType[] minionTraps = {
        TrapType.BombMinion, TrapType.CupidBot, TrapType.FatTroll, TrapType.MassiveMinion,
        TrapType.MedicMinion, TrapType.Minion, TrapType.SparkMinion };
    static readonly TrapType[] manualTraps = {
        TrapType.Boot, TrapType.Boulder, TrapType.IronMaiden, TrapType.PirateCannon, TrapType.SlotMachine,
        TrapType.Stomper };

    /// <summary>
    /// Holds the objects Open builds, so tests can reach them later; the component fields are
    /// filled inside the BuildScene callback and are set only once Open returns.
    /// </summary>
    class Shop
    {
        public CastleFixture f;
        public Scroller scroller;
        public UpgradeUnlockButton unlock;
        public UpgradeButton upgrade;
        public TrapShelfUpgradeButton slot;
        public RandomizeShelfButton randomize;
        public Popup popup;
    }

    // slot (what the scroller moves) / Anchor (the card: its animations, "Name") / Back (ScrollIcon).
    static Transform Card(TrapType type, Transform parent)
    {
        // The slot is returned, not the card, because the scroller's icon arrays hold slots.
        // FocusOn reaches the ScrollIcon through the slot's first child, so Anchor must stay that
        // first child.
        Transform slot = New("Slot" + type, parent).transform;
        Transform card = New("Anchor", slot).transform;
        UISprite name = Add<UISprite>("Name", card);
        ScrollIcon s = Add<ScrollIcon>("Back", card);
        s.gameObject.AddComponent<BoxCollider>();
        s.back = s.gameObject.AddComponent<UISprite>();
        s.transform.localScale = new Vector3(2, 2.5f, 1);
        s.type = type;
        s.name = name;
        s.icon = Add<UISprite>("Icon", card);
        s.icon.atlas = s.icon.gameObject.AddComponent<UIAtlas>();
        // The sprite name is the enum name plus a suffix, so TrapType.AC gets "AC_image".
        s.icon.spriteName = type + "_image";
        s.lvl = Add<UISprite>("Lvl", card);
        s.lockChains = Add<UISprite>("LockChains", card);
        s.lockGold = Add<UISprite>("LockGold", card);
        s.cost = Add<UILabel>("Cost", card);
        s.shekel = Add<UISprite>("Shekel", card);
        s.canAfford = New("CanAfford", card);
        s.e1 = Add<UISprite>("E1", card);
        s.e2 = Add<UISprite>("E2", card);
        return slot;
    }

    /// <summary>
    /// Builds one card per type, returning slots at the same indexes as the types.
    /// </summary>
    static Transform[] Cards(TrapType[] types, Transform parent)
    {
        Transform[] slots = new Transform[types.Length];
        for (int i = 0; i < types.Length; i++) slots[i] = Card(types[i], parent);
        return slots;
    }

    /// <summary>
    /// The prefabs callback goes to CastleFixture.Build, so a test can register trap prefabs (see
    /// WithGenerator) before the scene exists.
    /// </summary>
    static Shop Open(int stage = 8, System.Action<CastleFixture> prefabs = null)
    {
        Shop s = new Shop();
        s.f = CastleFixture.Build(stage, prefabs);
        Host.BuildScene(() =>
        {
            Transform root = New("Metagame", null).transform;
            s.popup = BuildPopup(root);

            Scroller sc = s.scroller = Add<Scroller>("Scroller", root);
            sc.centerGroup = New("CenterGroup", sc.transform).transform;
            sc.autoIcons = Cards(autoTraps, sc.centerGroup);
            sc.minionIcons = Cards(minionTraps, sc.centerGroup);
            sc.manualIcons = Cards(manualTraps, sc.centerGroup);
            // An empty array, not null, leaves the skip category with no cards.
            sc.skipIcons = new Transform[0];
            // The auto list is the one shown after Open, so a manual trap needs SetCategory before
            // FocusOn can find it.
            sc.icons = sc.autoIcons;
            sc.margin = 0.2f;
            sc.scaleIconSmall = 0.8f;
            sc.accel = 40;
            sc.maxMoveForTap = 0.05f;
            sc.enable = new AnimationClip { length = 0.3f };
            sc.disable = new AnimationClip { length = 0.3f };
            sc.loop = new AnimationClip { length = 1f, wrapMode = WrapMode.Loop };
            sc.arrowL = Add<UISprite>("ArrowL", sc.transform);
            sc.arrowR = Add<UISprite>("ArrowR", sc.transform);

            TrapUnlocked banner = Add<TrapUnlocked>("TrapUnlocked", root);
            banner.gameObject.AddComponent<Animation>();
            banner.l1 = Add<UILabel>("L1", banner.transform);
            banner.l2 = Add<UILabel>("L2", banner.transform);
            // The banner starts inactive, so the buying test's check that it is active shows the
            // purchase turned it on.
            banner.gameObject.SetActive(false);

            // The unlock/equip button also carries the pressed-state scripts.
            UpgradeUnlockButton unlock = s.unlock = Add<UpgradeUnlockButton>("UpgradeUnlockButton", root, "UpgradeUnlockButton");
            unlock.gameObject.AddComponent<UISprite>();
            unlock.gameObject.AddComponent<Animation>();
            // Both pressed-state scripts are given the Animation just added to the button itself.
            unlock.gameObject.AddComponent<BtnUpgradeUnlockSelect>().BtnUpgradeUnlock = unlock.animation;
            unlock.gameObject.AddComponent<BtnEquipSelect>().BtnEquip = unlock.animation;
            unlock.costLab = Add<UILabel>("Cost", unlock.transform);
            unlock.shekel = Add<UISprite>("Shekel", unlock.transform);
            unlock.trapUnlocked = banner;
            unlock.popup = s.popup;

            UpgradeButton upgrade = s.upgrade = Add<UpgradeButton>("UpgradeButton", root);
            upgrade.gameObject.AddComponent<UISprite>();
            upgrade.costLab = Add<UILabel>("Cost", upgrade.transform);
            upgrade.shekel = Add<UISprite>("Shekel", upgrade.transform);
            upgrade.check = Add<UISprite>("Check", upgrade.transform);
            upgrade.trapUpgrade = Add<Animation>("TrapUpgrade", root);
            Add<UILabel>("Label", upgrade.trapUpgrade.transform);
            upgrade.statistics = Add<Animation>("Statistics", root);

            // The slot button is a child of the fixture's trap shelf, not of the metagame root.
            TrapShelfUpgradeButton slot = s.slot = Add<TrapShelfUpgradeButton>("TrapShelfUpgradeButton", s.f.trapShelf.transform);
            slot.gameObject.AddComponent<UISprite>();
            // The confirm button sits inside the popup's upgradeTrapShelf group, so it is active
            // in the hierarchy only while that group shows, which the slot tests check.
            TrapShelfUpgradeConfirmButton confirm = Add<TrapShelfUpgradeConfirmButton>("Confirm",
                s.popup.buttonGroups[(int)Popup.Show.upgradeTrapShelf].transform);
            confirm.popup = s.popup;
            confirm.costLab = Add<UILabel>("Cost", confirm.transform);
            slot.popup = s.popup;
            slot.confirmButton = confirm;

            s.randomize = Add<RandomizeShelfButton>("RandomizeShelfButton", root);
            s.randomize.trapShelf = s.f.trapShelf;
            // The button starts hidden. A free fifth slot turns it on, and on four spaces it turns
            // itself off again (see the last two tests).
            s.randomize.gameObject.SetActive(false);
            slot.randomizeShelfButton = s.randomize.gameObject;
        });
        // The shelf is switched to shop mode after the scene is built, then one Step lets the
        // scene run a frame before the test acts.
        s.f.trapShelf.ToShop();
        Host.Step();
        return s;
    }

    // A tap on a card that is not focused scrolls to it.
    static void FocusOn(TrapType type)
    {
        // Returns early when the card is already focused, because tapping the focused card equips
        // or unequips it and would change the shelf.
        if (Scroller.GetFocusedIcon().type == type) return;
        foreach (Transform slot in Scroller.scroller.icons)
        {
            // Child 0 is Anchor, and the ScrollIcon sits on its Back child.
            ScrollIcon card = slot.GetChild(0).GetComponentInChildren<ScrollIcon>();
            if (card.type != type) continue;
            Tap(card);
            // One second lets the scroll settle before the assertion. If the type is not in the
            // shown category, the loop ends without asserting anything.
            Host.RunFor(1f);
            Assert.Equal(type, Scroller.GetFocusedIcon().type);
            return;
        }
    }

    static void Tap(ScrollIcon card)
    {
        // Press and release in the same frame with no movement between them, then one Step.
        Host.SendMessageTo(card.gameObject, "OnPress", true);
        Host.SendMessageTo(card.gameObject, "OnPress", false);
        Host.Step();
    }

    static void Click(Component button)
    {
        Host.SendMessageTo(button.gameObject, "OnClick");
        Host.Step();
    }

    /// <summary>
    /// Game.shekels is held encoded. This property decodes on read and encodes on write, so tests
    /// use plain numbers, and a write replaces the whole balance.
    /// </summary>
    static int Shekels
    {
        get { return globalData.Decryptionnum(Game.shekels); }
        set { Game.shekels = globalData.Encryptnum(value); }
    }

    [Fact]
    public void BuyingATrapTakesItsPriceAndEquipsIt()
    {
        Shop s = Open();
        Shekels = 1000;
        FocusOn(TrapType.AC);

        Click(s.unlock);

        Assert.True(TrapMeta.IsPurchased(TrapType.AC));
        // A first AC costs 250, so 750 of the 1000 remain.
        Assert.Equal(1000 - 250, Shekels);
        Assert.True(s.f.trapShelf.Contains(TrapType.AC));
        Assert.True(s.unlock.trapUnlocked.gameObject.activeSelf);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void TooFewShekelsBuyNothingAndOpenThePopup()
    {
        Shop s = Open();
        // 249 is one shekel short of the AC's 250.
        Shekels = 249;
        FocusOn(TrapType.AC);

        Click(s.unlock);

        Assert.False(TrapMeta.IsPurchased(TrapType.AC));
        Assert.Equal(249, Shekels);
        Assert.True(s.popup.gameObject.activeSelf);
        Assert.True(s.popup.buttonGroups[(int)Popup.Show.shekels].activeSelf);
    }

    [Fact]
    public void LockedTrapIsNotSoldUntilItsTierIsReached()
    {
        Shop s = Open();
        Shekels = 5000;
        FocusOn(TrapType.FireballCannon);

        // The fireball cannon is not sold yet, so the click takes nothing even with 5000.
        Click(s.unlock);
        Assert.False(TrapMeta.IsPurchased(TrapType.FireballCannon));
        Assert.Equal(5000, Shekels);

        // 3 starter traps + 8 bought = 11: the silver tier.
        foreach (TrapType t in new[] { TrapType.AC, TrapType.AcidDripper, TrapType.BombMinion, TrapType.Boot,
            TrapType.DecoyPrincess, TrapType.FatTroll, TrapType.Minion, TrapType.TrapDoor })
            TrapMeta.Purchase(t);
        // The same click now goes through and takes 1000, leaving 4000.
        Click(s.unlock);
        Assert.True(TrapMeta.IsPurchased(TrapType.FireballCannon));
        Assert.Equal(5000 - 1000, Shekels);
    }

    /// <summary>
    /// The generator prefab gets Attackable and Generator, so TrapMeta.Instantiate returns an
    /// object whose Generator component can be read.
    /// </summary>
    static Shop WithGenerator()
    {
        return Open(8, p => p.TrapPrefab(TrapType.Generator, VerticalPlacement.floor, go =>
        {
            go.AddComponent<Attackable>();
            go.AddComponent<Generator>();
        }));
    }

    [Fact]
    public void UpgradeTakesTheLevelPriceAndTonightsTrapHasIt()
    {
        Shop s = WithGenerator();
        Shekels = 1000;
        FocusOn(TrapType.Generator);

        Click(s.upgrade);

        Assert.Equal(1, TrapMeta.GetUpgradeLevel(TrapType.Generator));
        // The first generator level costs 100.
        Assert.Equal(1000 - 100, Shekels);
        // Level 1 of the generator: shock chance 0.1, on the trap made for the coming night.
        Assert.Equal(0.1f, TrapMeta.Instantiate(TrapType.Generator).GetComponent<Generator>().shockChance);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void UpgradeNeedsTheShekelsAndStopsAtTheTopLevel()
    {
        Shop s = WithGenerator();
        // 99 is one short of the first level's 100.
        Shekels = 99;
        FocusOn(TrapType.Generator);
        Click(s.upgrade);
        Assert.Equal(0, TrapMeta.GetUpgradeLevel(TrapType.Generator));
        Assert.Equal(99, Shekels);
        Assert.True(s.popup.buttonGroups[(int)Popup.Show.shekels].activeSelf);

        Shekels = 2000;
        // Six clicks, but only five prices from 100 to 500 (1500 in all) are taken from 2000,
        // leaving 500. The sixth click, at the top level, buys nothing.
        for (int i = 0; i < 6; i++)
        {
            Click(s.upgrade);
            Host.RunFor(1.1f); // the upgrade animation ends before the next one
        }
        Assert.Equal(TrapMeta.upgradeLevels, TrapMeta.GetUpgradeLevel(TrapType.Generator));
        Assert.Equal(2000 - (100 + 200 + 300 + 400 + 500), Shekels);
        Assert.True(s.upgrade.check.enabled);
    }

    [Fact]
    public void UpgradesWithANewLookOrReuseTimeReachTheNightsTraps()
    {
        // The spikes' first upgrade brings a new look to a trap that has no textured renderers;
        // the slot machine's second one is its reuse time.
        Shop s = Open(8, p =>
        {
            p.TrapPrefab(TrapType.Spikes, VerticalPlacement.floor, go => go.AddComponent<Trap>());
            p.TrapPrefab(TrapType.SlotMachine, VerticalPlacement.floor, go => go.AddComponent<SlotMachine>().cooldown = 15);
        });
        // The slot machine is bought first, since an unbought trap takes no upgrade (see
        // UnboughtTrapCannotBeUpgraded).
        TrapMeta.Purchase(TrapType.SlotMachine);
        Shekels = 1000;
        FocusOn(TrapType.Spikes);
        Click(s.upgrade);
        Host.RunFor(1.1f);
        // The manual category must be shown before FocusOn can find the slot machine.
        s.scroller.SetCategory(Category.manual);
        FocusOn(TrapType.SlotMachine);
        Click(s.upgrade);
        Host.RunFor(1.1f);
        Click(s.upgrade);

        Assert.Empty(Host.Exceptions);
        // The spikes' upgrade takes 100 and the slot machine's two take 300 and 400, leaving 200.
        Assert.Equal(1000 - 100 - 300 - 400, Shekels);
        SlotMachine slot = TrapMeta.Instantiate(TrapType.SlotMachine).GetComponent<SlotMachine>();
        // The prefab's cooldown of 15 comes out as 11 on the trap made after both upgrades.
        Assert.Equal(11f, slot.cooldown);
        Assert.Equal(1.2f, slot.luck);
    }

    [Fact]
    public void UnboughtTrapCannotBeUpgraded()
    {
        Shop s = Open();
        Shekels = 1000;
        FocusOn(TrapType.AC);

        Click(s.upgrade);

        // The AC is not bought, so the click changes neither its level nor the balance.
        Assert.Equal(0, TrapMeta.GetUpgradeLevel(TrapType.AC));
        Assert.Equal(1000, Shekels);
    }

    [Fact]
    public void TappingTheFocusedCardEquipsAndUnequipsIt()
    {
        Shop s = Open();
        FocusOn(TrapType.Crossbow);
        ScrollIcon card = Scroller.GetFocusedIcon();

        // The crossbow is equipped without a purchase here, so the fixture starts with it owned;
        // the randomize test counts it as owned too.
        Tap(card);
        Assert.True(s.f.trapShelf.Contains(TrapType.Crossbow));
        Assert.True(card.e1.enabled);

        Tap(card);
        Assert.False(s.f.trapShelf.Contains(TrapType.Crossbow));
        Assert.False(card.e1.enabled);
    }

    [Fact]
    public void FullShelfTakesNoMoreTraps()
    {
        Shop s = Open();
        foreach (TrapType t in new[] { TrapType.AC, TrapType.AcidDripper })
            TrapMeta.Purchase(t);
        // Toggling these four fills the four spaces that stage 8 gives.
        foreach (TrapType t in new[] { TrapType.Spikes, TrapType.Crossbow, TrapType.Generator, TrapType.AC })
            s.f.trapShelf.ToggleTrap(t);
        FocusOn(TrapType.AcidDripper);

        Click(s.unlock);

        Assert.False(s.f.trapShelf.Contains(TrapType.AcidDripper));
        Assert.Equal(4, s.f.trapShelf.Count);
        // With the shelf full, the unlock button is drawn at half alpha and the click equips
        // nothing.
        Assert.Equal(0.5f, s.unlock.GetComponent<UISprite>().alpha);
    }

    [Fact]
    public void FirstExtraSlotIsFreeAndTheNextCostsShekels()
    {
        // At stage 7 the first click adds a fifth space for free, and the second opens the popup
        // whose confirm buys the sixth for 750.
        Shop s = Open(7);
        Shekels = 1000;

        Click(s.slot);
        Assert.Empty(Host.Exceptions);
        Assert.Equal(5, TrapShelf.spaces);
        Assert.Equal(1000, Shekels);

        Click(s.slot); // opens the popup with its confirm button
        Assert.True(s.slot.confirmButton.gameObject.activeInHierarchy);
        Click(s.slot.confirmButton);
        Assert.Equal(6, TrapShelf.spaces);
        Assert.Equal(1000 - 750, Shekels);
    }

    [Fact]
    public void SlotWithoutTheShekelsShowsWhatIsNeeded()
    {
        Shop s = Open(7);
        // The free slot is taken first, so the next click is the paid one; 749 is one short of
        // 750.
        Click(s.slot);
        Shekels = 749;

        Click(s.slot);

        Assert.False(s.slot.confirmButton.gameObject.activeInHierarchy);
        Assert.True(s.popup.buttonGroups[(int)Popup.Show.upgradeTrapShelfShekels].activeSelf);
        Assert.True(s.popup.needGroup.activeSelf);
        Assert.Equal(5, TrapShelf.spaces);
        Assert.Equal(749, Shekels);
    }

    [Fact]
    public void ClickingAShelfIconInTheShopUnequipsIt()
    {
        // No shop is built here; only the fixture's shelf in shop mode is used.
        CastleFixture f = CastleFixture.Build(8);
        f.trapShelf.ToShop();
        f.trapShelf.ToggleTrap(TrapType.Spikes);
        f.trapShelf.ToggleTrap(TrapType.Crossbow);
        Host.Step();

        // Only the clicked icon leaves the shelf; the crossbow stays, so the count drops to 1.
        Host.SendMessageTo(f.trapShelf.GetTrap(TrapType.Spikes).gameObject, "OnClick");

        Assert.False(f.trapShelf.Contains(TrapType.Spikes));
        Assert.True(f.trapShelf.Contains(TrapType.Crossbow));
        Assert.Equal(1, f.trapShelf.Count);
    }

    [Fact]
    public void RandomizeFillsTheShelfFromOwnedTraps()
    {
        // Two damaging traps owned (spikes, crossbow) and four peaceful ones, on five slots.
        Shop s = Open(7);
        // These three and the owned spikes, crossbow and generator make the six owned traps.
        foreach (TrapType t in new[] { TrapType.AC, TrapType.FatTroll, TrapType.TrapDoor })
            TrapMeta.Purchase(t);
        Click(s.slot); // the free fifth slot brings the button up
        Assert.True(s.randomize.gameObject.activeSelf);

        Click(s.randomize);

        Assert.Empty(Host.Exceptions);
        Assert.True(s.f.trapShelf.random);
        Assert.True(s.f.trapShelf.isFull);
        Assert.True(s.f.trapShelf.Contains(TrapType.Spikes));
        Assert.True(s.f.trapShelf.Contains(TrapType.Crossbow));
    }

    [Fact]
    public void RandomizeIsHiddenOnFourSlots()
    {
        Shop s = Open();
        s.randomize.gameObject.SetActive(true);
        // The button is inactive again right after SetActive(true), with no Step between, so it
        // hides itself as soon as it is activated on four spaces.
        Assert.False(s.randomize.gameObject.activeSelf);
    }
}
