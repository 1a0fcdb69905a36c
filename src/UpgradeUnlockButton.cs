/*
 * Drives the buy/equip button for the trap icon currently focused in the scroller. Update redraws
 * the button every frame from that trap's state. OnClick equips a purchased trap or buys an
 * unlocked one with shekels, which are held encrypted and decrypted before each comparison.
 */
using UnityEngine;

public class UpgradeUnlockButton : MonoBehaviour {
    public string unlockName;
    public string equipName;
    public string unequipName;
    public string unlockQuickName;
    bool active;
    public UILabel costLab;
    public UISprite shekel;
	public TrapUnlocked trapUnlocked;
    public Popup popup;
    void Update() {
        TrapType type = Scroller.GetFocusedIcon().type;
        costLab.enabled = true;
        shekel.enabled = true;
        float opacity = 1;
        // A purchased trap hides the price. The button reads unequip only when the trap is already
        // on a non-random shelf; the equip sprite drops to half opacity when the shelf is full.
        if (TrapMeta.IsPurchased(type)) {
            costLab.enabled = false;
            shekel.enabled = false;
            if (Jive.trapShelf.Contains(Scroller.GetFocusedIcon().type)) {
                if (Jive.trapShelf.random) {
                    GetComponent<UISprite>().spriteName = equipName;
                    opacity = !Jive.trapShelf.isFull ? 1 : .5f;
                }
                else
                    GetComponent<UISprite>().spriteName = unequipName;
            }
            else {
                GetComponent<UISprite>().spriteName = equipName;
                opacity = !Jive.trapShelf.isFull ? 1 : .5f;
            }
        }
        else if (TrapMeta.IsLocked(type)) {
            GetComponent<UISprite>().spriteName = unlockName;
            opacity = .5f;
            costLab.text = "" + 0;
        }
        else {
            GetComponent<UISprite>().spriteName = unlockName;
            costLab.text = "" + TrapMeta.GetPurchaseCost(type);
        }
        // One opacity value applies to the button, the price label and the shekel icon together.
        GetComponent<UISprite>().alpha = opacity;
        costLab.alpha = opacity;
        shekel.alpha = opacity;
    }
    public void OnClick() {
        ScrollIcon selection = Scroller.GetFocusedIcon();
        TrapType type = selection.type;
        if (TrapMeta.IsPurchased(type)) {
            selection.Equip();
        }
        else {
            int cost = TrapMeta.GetPurchaseCost(type);
            // A click on a locked trap does nothing.
            if (TrapMeta.IsLocked(type)) {
            }
            else if (cost > globalData.Decryptionnum(Game.shekels)) {
                popup.ShowOn(Popup.Show.shekels, false);
            }
            else {
                // The lock tier is read before and after the purchase so that Go receives whether
                // it changed; Go is called only when Game.stage+1 is above 5, that is from stage 5
                // on.
                LockTier lastTier = TrapMeta.lockTierReached;
                // Shekels are decrypted, reduced by the cost and re-encrypted, e.g. 300 held with
                // a cost of 120 leaves 180, stored encrypted.
                Game.shekels = globalData.Encryptnum(globalData.Decryptionnum(Game.shekels) - cost);
                TrapMeta.Purchase(type);
                Challenge.ReportTrapUnlock();
                LockTier thisTier = TrapMeta.lockTierReached;
                if (Game.stage+1 > 5)
                    trapUnlocked.Go(thisTier != lastTier);
                Audio.Play(Audio.audioIns.trapUpgraded);

                // A newly bought trap is equipped automatically only if the shelf has room.
                if (!Jive.trapShelf.isFull)
                    selection.Equip();

                (FindObjectOfType(typeof(Scroller)) as Scroller).Bounce();
                Scroller.Refresh();
            }
        }
    }
}
