/*
 * Runs a shop tutorial as a state machine over the private Part enum. Start dims the shop UI and
 * chooses a first part from Game.stage. SetPart does a part's one-time setup (dialogue, arrow,
 * which widgets are lit, raised or clickable), and Update polls that part's exit condition each
 * frame, calling Proceed to move to the next enum value. Highlighting relies on reversible paired
 * changes: Tint scales colours by 0.61 or its inverse, Pullout shifts depth by 10, and
 * PulloutCollider moves a collider's z centre, so every enable needs a matching disable.
 */
using UnityEngine;

/// <summary>
/// Guides the player through the shop in the first few levels.
/// </summary>
public class TutorialShop : MonoBehaviour {
    private const float alpha = 0.39f;
    /// <summary>
    /// Depth offset used by Pullout, also passed to CategoryTab.Maximize. For example, depth 3
    /// becomes 13 when pulled out and returns to 3 when pushed back.
    /// </summary>
    private const int pullout = 10;
    /// <summary>
    /// Absolute z value given to a BoxCollider centre when pulled out. Pushing back sets z to 0
    /// rather than subtracting this value.
    /// </summary>
    private const float pulloutCollider = -100f;

    public Tutorial tutorial;
    public UISprite darkTint;
    public GameObject blocker;
    /// <summary>
    /// These three values are passed as FaceSayAt's second argument: PartTab uses low,
    /// PartUnlockTrap uses high, and the other steps use mid.
    /// </summary>
    public float low;
    public float mid;
    public float high;
    public Transform descriptionBox;
    public Transform goo;
    public Transform scrollerBar;
    public Transform unlockButton;
    public Transform blAnchor;
    public Transform minionsTab;
    public Transform manualTab;
    public Transform shekel;
    public Transform playButton;
    public Transform upgradeButton;
    public Transform exitButton; //used in p6end as well
    public Transform nightHeader;
    public Transform scrollerGroup;
    public Transform acidDripperIcon;
    public Transform minionIcon;
    public Transform stomperIcon;
    public Transform trapUnlocked; //raised in levels 1-4
    /// <summary>
    /// Local y applied to trapUnlocked in Start for stages below 5, with x and z set to 0.
    /// </summary>
    public float trapUnlockedY;
    public TrapShelf trapShelf; //used in p7 to have access to trapShelf.trapsAll
    public Transform trapShelfUpgradeButton;
    public Scroller scroller;
    /// <summary>
    /// Current step. The default Part.none makes Update do nothing and makes ToGame ignore the
    /// call.
    /// </summary>
    private Part part; //current part

    /// <summary>
    /// Declaration order is the step sequence, because Proceed adds 1. For example, p3o0 leads to
    /// p3o1a and p6o0 leads to p6end. Inserting or reordering members changes which step follows
    /// which.
    /// </summary>
    private enum Part {
        none = 0,
        p3o0,
        p3o1a,
        p3o1b,
        p3o2,
        p3o3,
        p4o0,
        p4o1,
        p4o2,
        p4o3,
        p4o4,
        p5o0,
        p5o1,
        p5o2,
        p5o3,
        p5o4,
        p6o0,
        p6end,
        p7o0,
        p7end,
    }

    private bool touched;

    #region Helper methods
    /// <summary>
    /// Enables/disables the description box.
    /// </summary>
    /// <param name="enable">If set to <c>true</c> enable.</param>
    /// <param name="pull">If set to <c>true</c> pull.</param>
    private void EnableDescriptionBox(bool enable, bool pull = true) {
        Tint(descriptionBox.Find("StatisticsGroup/Scream"), enable);
        TintLabels(descriptionBox, enable);
        if (pull) {
            Pullout(descriptionBox, enable);
            Pullout(goo, enable);
        }
    }

    /// <summary>
    /// Enables/disables the unlock button.
    /// </summary>
    /// <param name="enable">If set to <c>true</c> enable.</param>
    private void EnableUnlockButton(bool enable) {
        // The tint covers the whole button hierarchy, but only the child named Button has its
        // collider moved, so that child needs a BoxCollider.
        Tint(unlockButton, enable);
        PulloutCollider(unlockButton.Find("Button"), enable);
    }

    private void EnableBLAnchor(bool enable) {
        Tint(blAnchor, enable);
    }

    private void EnableShekel(bool enable) {
        Tint(shekel, enable);
    }

    private void EnablePlayButton(bool enable) {
        // Raises depth and collider without any tint, so the play button keeps its colour.
        Pullout(playButton, enable);
        PulloutCollider(playButton, enable);
    }

    private static void EnableTrapIcon(Transform icon, bool enable) {
        // Requires a BoxCollider on the icon's Anchor/Back descendant.
        TintLabels(icon, enable);
        Pullout(icon, enable);
        PulloutCollider(icon.Find("Anchor/Back"), enable);
    }

    private void EnableDragIcons (bool enable) {
        // Tints the shelf and moves the collider of each DragIcon in trapsAll, but changes no
        // depth.
        Tint(trapShelf.transform, enable);
        foreach (DragIcon trap in trapShelf.trapsAll) {
            Transform t = trap.transform;
            PulloutCollider(t, enable);
        }
    }

    private void EnableTab(Transform tab, bool enable) {
        Pullout(tab, enable);
        // Maximize is called with the pullout value whether the tab is being enabled or disabled.
        tab.GetComponent<CategoryTab>().Maximize(pullout);
        PulloutCollider(tab, enable);
    }

    /// <summary>
    /// Reverses Start call for call, so each element dimmed there is lightened exactly once. The
    /// description box is re-lit without a depth change because Start dimmed it without one.
    /// </summary>
    private void End() {
        tutorial.HideDialogue();
        tutorial.HideArrow();
        darkTint.gameObject.SetActive(false);
        blocker.SetActive(false);
        scroller.locked = false;
        Tint(upgradeButton, true);
        Tint(exitButton, true);
        Tint(nightHeader, true);
        TintLabels(scrollerGroup, true);
        EnableDescriptionBox(true, false);
        EnableUnlockButton(true);
        EnableShekel(true);
        EnableBLAnchor(true);
    }
    #endregion

    #region Unity methods
    /// <summary>
    /// Darkening multiplies colours by 0.61, and End or ToGame multiply back by 1/0.61. Stages with
    /// no case below leave part at none, which Update ignores.
    /// </summary>
    private void Start () {
        darkTint.gameObject.SetActive(true);
        blocker.SetActive(true);
        scroller.locked = true;
        Tint(upgradeButton, false);
        Tint(exitButton, false);
        Tint(nightHeader, false);
        TintLabels(scrollerGroup, false);
        EnableDescriptionBox(false, false);
        EnableUnlockButton(false);
        EnableShekel(false);
        EnableBLAnchor(false);
        // Stages 2 to 4 also tell the Tutorial which of its parts to begin, while stages 5 and 7
        // set only the local part.
        switch (Game.stage) {
            case 2:
                tutorial.SetPart(Tutorial.Part.p3obegin);
                SetPart(Part.p3o0);
                break;
            case 3:
                tutorial.SetPart(Tutorial.Part.p4obegin);
                SetPart(Part.p4o0);
                break;
            case 4:
                tutorial.SetPart(Tutorial.Part.p5obegin);
                SetPart(Part.p5o0);
                break;
            case 5:
                SetPart(Part.p6o0);
                break;
            case 7:
                SetPart(Part.p7o0);
                break;
        }
        if (Game.stage < 5) {
            trapUnlocked.localPosition = new Vector3(0, trapUnlockedY, 0);
        }
    }

    /// <summary>
    /// Called when the tutorial should end (actually part p6end).
    /// </summary>
    public void ToGame() {
        // Acts only once a part has been set. It lightens three elements and destroys this
        // GameObject, which stops Update from polling.
        if (part != Part.none) {
            tutorial.HideDialogue();
            tutorial.HideArrow();
            Tint(nightHeader, true);
            Tint(blAnchor, true);
            Tint(shekel, true);
            Destroy(gameObject);
        }
    }

    private bool Tapped () {
        return tutorial.Tapped();
    }

    /// <summary>
    /// Indicates to the tutorial that we should proceed to the next part.
    /// </summary>
    private void Proceed () {
        // Enum arithmetic, so the next step is whatever member is declared after the current one.
        SetPart(part + 1);
    }

    /// <summary>
    /// Sets the tutorial part to the specified value, and performs any necessary setup.
    /// </summary>
    /// <param name="part">Part.</param>
    private void SetPart (Part part) {
        // Stores the part before running its setup and clears tutorial.touched on every change.
        // The print call writes the enum name to the Unity console.
        this.part = part;
        tutorial.touched = false;
        print(part);

        switch (part) {
            case Part.p3o0:
                PartIntro("欢迎光临我的邪恶商店！让我们添加一个小鲜肉陷阱！");
                break;

            case Part.p3o1a:
                // Focuses scroller index 2. Update advances only once the focused icon's type is
                // AcidDripper.
                scroller.Focus(2);
                break;

            case Part.p3o1b:
                PartUnlockTrap("点击这个按钮解锁一个新的陷阱！", acidDripperIcon);
                break;

            case Part.p3o2:
                // Undoes p3o1b's pull-out of the icon, box, button and shekel before pointing at
                // the shelf. The bottom-left anchor lit here is dimmed again in Update on the next
                // tap.
                PartUnlockTrapCleanup(acidDripperIcon);
                tutorial.ShowDialogue();
                Control.TryTakeLock(GUILock.dialogue);
                tutorial.FaceSayAt("已经装备的陷阱显示在下面的陷阱架上。", mid);
                tutorial.ShowArrow(trapShelf.GetTrap(TrapType.AcidDripper).GetComponent<UIWidget>(), -1);
                EnableBLAnchor(true);
                break;

            case Part.p3o3:
                PartEnd("我们回到城堡中！点击游戏按钮。");
                break;

            case Part.p4o0:
                PartIntro("这些愚蠢的好心人还不吸取教训。或许我们需要更多的肌肉。");
                break;

            case Part.p4o1:
                PartRemoveTrap("陷阱架已经满了。点击移除一个你不需要的陷阱。");
                break;

            case Part.p4o2:
                PartTab("让我们招募一个佣兵。点击上方的标签切换分类。", minionsTab);
                break;

            case Part.p4o3:
                PartUnlockTrap("点击按钮来解锁那个样子可笑的小恶魔。", minionIcon);
                break;

            case Part.p4o4:
                PartUnlockTrapCleanup(minionIcon);
                PartEnd("够了！不要再买买买了！是时候给他们点颜色了！");
                break;

            case Part.p5o0:
                PartIntro("好的，恶魔，这是你最后一课，听好了！");
                break;

            case Part.p5o1:
                PartRemoveTrap("移除一个已经装备的陷阱，换个一个新的替换上去。");
                break;

            case Part.p5o2:
                PartTab("是时候试一下手动陷阱了！点击第三个分类。", manualTab);
                break;

            case Part.p5o3:
                PartUnlockTrap("这个陷阱在我冷若冰霜的黑暗内心里有着特殊的位置。现在就解锁吧！", stomperIcon);
                break;

            case Part.p5o4:
                PartUnlockTrapCleanup(stomperIcon);
                PartEnd("不要磨磨蹭蹭了！快去击杀英雄！");
                break;

            case Part.p6o0:
                PartIntro("你现在要靠自己了，恶魔，成为师傅的骄傲吧！");
                break;

            case Part.p6end:
                End();
                break;

            case Part.p7o0:
                PartIntro("不要忘记变换陷阱改变策略！点击那个按钮添加一个新的卡槽！");
                // Pulls out the upgrade button and its collider, and p7end pushes both back before
                // calling End.
                Pullout(trapShelfUpgradeButton, true);
                PulloutCollider(trapShelfUpgradeButton, true);
                EnableDragIcons(true);
                break;

            case Part.p7end:
                Pullout(trapShelfUpgradeButton, false);
                PulloutCollider(trapShelfUpgradeButton, false);
                End();
                break;
        }
    }

    /// <summary>
    /// Takes the dialogue lock, so intro steps advance on a tap. The interactive steps release the
    /// lock with ClearLock.
    /// </summary>
    private void PartIntro (string text) {
        tutorial.ShowDialogue();
        Control.TryTakeLock(GUILock.dialogue);
        tutorial.FaceSayAt(text, mid);
    }

    private void PartRemoveTrap (string text) {
        tutorial.FaceSayAt(text, mid);
        // The arrow spans the shelf's children named shelfLeft and shelfRight.
        tutorial.ShowArrowBetween(trapShelf.transform.Find("shelfLeft").GetComponent<UIWidget>(), trapShelf.transform.Find("shelfRight").GetComponent<UIWidget>(), -1);
        EnableDragIcons(true);
        Control.ClearLock();
    }

    private void PartTab (string text, Transform tab) {
        tutorial.ShowDialogue();
        tutorial.FaceSayAt(text, low);
        tutorial.ShowArrow(tab.GetComponent<UIWidget>(), 1);
        EnableTab(tab, true);
    }

    /// <summary>
    /// Every enable here is reversed by PartUnlockTrapCleanup, which the next step calls with the
    /// same icon.
    /// </summary>
    private void PartUnlockTrap (string text, Transform icon) {
        EnableTrapIcon(icon, true);
        tutorial.ShowDialogue();
        tutorial.FaceSayAt(text, high);
        EnableDescriptionBox(true, true);
        EnableUnlockButton(true);
        EnableShekel(true);
        tutorial.ShowArrow(unlockButton.Find("Button").GetComponent<UIWidget>(), -1);
        Control.ClearLock();
    }

    private void PartUnlockTrapCleanup(Transform icon) {
        EnableTrapIcon(icon, false);
        EnableDescriptionBox(false, true);
        EnableUnlockButton(false);
        EnableShekel(false);
    }

    private void PartEnd (string text) {
        tutorial.FaceSayAt(text, mid);
        tutorial.ShowArrow(playButton.GetComponent<UIWidget>(), -1);
        EnablePlayButton(true);
        Control.ClearLock();
    }

    private void Update () {
        touched = touched || Touches.touching;
        switch (part) {
            case Part.p3o0:
                if (Tapped()) {
                    Proceed();
                }
                break;

            case Part.p3o1a:
                if (Scroller.GetFocusedIcon().type == TrapType.AcidDripper) {
                    Proceed();
                }
                break;

            case Part.p3o1b:
                if (trapShelf.Contains(TrapType.AcidDripper)) {
                    Proceed();
                }
                break;

            case Part.p3o2:
                if (Tapped()) {
                    EnableBLAnchor(false);
                    Proceed();
                }
                break;

            case Part.p3o3:
                //nothing
                break;

            case Part.p4o0:
                if (Tapped()) {
                    Proceed();
                }
                break;

            case Part.p4o1:
                // Proceeds once the shelf has a free slot, after first resetting the drag-icon
                // colliders that PartRemoveTrap pulled out.
                if (!trapShelf.isFull) {
                    EnableDragIcons(false);
                    Proceed();
                }
                break;

            case Part.p4o2:
                if (scroller.category == Category.minion) {
                    Proceed();
                }
                break;

            case Part.p4o3:
                if (trapShelf.Contains(TrapType.Minion)) {
                    Proceed();
                }
                break;

            case Part.p4o4:
                //nothing
                break;

            case Part.p5o0:
                if (Tapped()) {
                    Proceed();
                }
                break;

            case Part.p5o1:
                if (!trapShelf.isFull) {
                    EnableDragIcons(false);
                    Proceed();
                }
                break;

            case Part.p5o2:
                if (scroller.category == Category.manual) {
                    Proceed();
                }
                break;

            case Part.p5o3:
                if (trapShelf.Contains(TrapType.Stomper)) {
                    Proceed();
                }
                break;

            case Part.p5o4:
                //nothing
                break;

            case Part.p6o0:
                if (Tapped()) {
                    Proceed();
                }
                break;

            case Part.p7o0:
                // Re-shows the arrow every frame while waiting, and proceeds once TrapShelf.spaces
                // exceeds spacesInitial.
                tutorial.ShowArrow(trapShelfUpgradeButton.GetComponent<UIWidget>(), -1);
                if (TrapShelf.spaces > TrapShelf.spacesInitial) {
                    Proceed();
                }
                break;
        }
    }

    /// <summary>
    /// Recurses through every descendant, multiplying each UIWidget colour while leaving alpha
    /// unchanged. For example, 0.8 becomes 0.488 when darkened and about 0.8 again when lightened,
    /// while two unpaired darkens give about 0.298.
    /// </summary>
    public static void Tint (Transform parent, bool lighten) {  // lighten - true -> lighten, false -> darken
        //Color of UIWidget
        UIWidget parentWidget = parent.GetComponent<UIWidget>();
        // The double negation uses UnityEngine.Object's bool conversion, so objects without the
        // component are skipped.
        if (!!parentWidget) {
            parentWidget.color *= lighten ? new Color(1/0.61f, 1/0.61f, 1/0.61f, 1) : new Color(0.61f, 0.61f, 0.61f, 1); //255 * 254/416
        }
        //Color of children objects
        foreach (Transform child in parent) {
            Tint(child, lighten);
        }
    }

    /// <summary>
    /// Same recursion and factors as Tint, but it affects only UILabel colours.
    /// </summary>
    public static void TintLabels (Transform parent, bool lighten) {  // lighten - true -> lighten, false -> darken
        //Color of this object
        UILabel parentLabel = parent.GetComponent<UILabel>();
        if (!!parentLabel) {
            parentLabel.color *= lighten ? new Color(1/0.61f, 1/0.61f, 1/0.61f, 1) : new Color(0.61f, 0.61f, 0.61f, 1); //255 * 254/416
        }
        //Color of children objects
        foreach (Transform child in parent) {
            TintLabels(child, lighten);
        }
    }

    /// <summary>
    /// Recursive depth shift of plus or minus 10 on every UIWidget in the hierarchy, so calls must
    /// be paired.
    /// </summary>
    public static void Pullout (Transform parent, bool toFront) {
        //Depth of this object
        UIWidget parentWidget = parent.GetComponent<UIWidget>();
        if (!!parentWidget) {
            parentWidget.depth += toFront ? pullout : -pullout;
        }
        //Depth of children objects
        foreach (Transform child in parent) {
            Pullout(child, toFront);
        }
    }

    /// <summary>
    /// Not recursive: only the given transform's BoxCollider moves, and it must exist. Only z of
    /// the centre is set, and since it is set to an absolute value, repeated calls with the same
    /// flag leave the same result.
    /// </summary>
    public static void PulloutCollider(Transform colliderHolder, bool toFront) {
        BoxCollider collider = colliderHolder.GetComponent<BoxCollider>();
        Vector3 newCenter = collider.center;
        newCenter.z = toFront ? pulloutCollider : 0;
        collider.center = newCenter;
    }
    #endregion
}
