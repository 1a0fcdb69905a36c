/*
 * Handles in-app purchases: maps short item IDs to store product IDs and back, builds an order for
 * the active pay channel, hands it to SdkU3d, and applies bought items to game state. Static
 * methods reach the scene instance through iap, which Awake sets, so that instance must exist
 * before store callbacks arrive. Purchases are recorded in the static stocks array, which Read and
 * Write persist. RestorePurchases replays those records through ApplyPurchase in restore mode,
 * which skips counting, saving and feedback.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using BrivoRix.Unity3d;
using UnityEngine;

public class IAP : MonoBehaviour {

    /// <summary>
    /// Compared with the pay channel in PurchaseProduct; a match sends the order through
    /// GenZenvalorOrder.
    /// </summary>
    public const string studio = "zenvalor";
    public const string version = "xegb";

    private const string googleKey_Grumpy = "YOUR_GOOGLE_PLAY_LICENSE_KEY_1";
    private const string googleKey_Turner = "YOUR_GOOGLE_PLAY_LICENSE_KEY_2";

    public static IAP iap;
    public Popup popup;
    public PopupExtras popupExtras;
    public GameObject purchasedSpinner;
    public RecaptureButton recapture;
    public Wipe wipe;

    public bool mainShop = true;

    /// <summary>
    /// Item ID of the purchase in progress; PurchaseFailedEvent reads it back.
    /// </summary>
    private static string currentSKU;
    public IAPButton[] buttons;

    private void Awake() {
        iap = this;
    }

    /// <summary>
    /// Static, so it outlives instances: only the first IAP to start disables the buttons.
    /// </summary>
    private static bool init = false;

    private void Start() {
        if (!init) {
            init = true;
            EnableButtons(false);
            // Normal login process will call iapInit()
        }
    }

    private void LoadProducts() {
        Debug.Log("Loading IAP products");
    }

    private void OnEnable() {
        Debug.Log("On enable iap");
    }

    private void OnDisable() {
        Debug.Log("On disable iap");
    }

    /// <summary>
    /// Consumables can be bought again, while the others are owned once. Unknown IDs default to
    /// consumable, so PurchaseFailedEvent never grants them as already owned.
    /// </summary>
    public static bool IsConsumable(string productID) {
        switch (productID) {
            case "iappack1":
            case "iappack2":
            case "iappack3":
            case "iappack4":
                return true;

            case "iapdoubler":
            case "iapunlockalltraps":
            case "iapunlockstages":
            case "iapremoveads":
                return false;

            case "iappack1discount1":
            case "iappack2discount1":
            case "iappack2discount2":
            case "iappack3discount1":
            case "iappack3discount2":
            case "iappack4discount1":
                return true;
            case "iapdoublerdiscount1":
                return false;

            default:
                return true;
        }
    }

    /// <summary>
    /// Accepts either the short item ID or the name of the matching Purchases constant as a literal
    /// string (e.g. "DOUBLER_ID", not that constant's value). Unknown IDs return an empty string.
    /// </summary>
    public static string GetProductIDforItemID(string itemID) {
        if (itemID == "iapdoubler" || itemID == "DOUBLER_ID") {
            return "com.zenvalor.xegb.iapdoubler";
        }
        if (itemID == "iapunlockstages" || itemID == "UNLOCKSTAGES_ID") {
            return "com.zenvalor.xegb.iapunlockstages";
        }
        if (itemID == "iapunlockalltraps" || itemID == "UNLOCKTRAPS_ID") {
            return "com.zenvalor.xegb.iapunlockalltraps";
        }
        if (itemID == "iapremoveads" || itemID == "REMOVE_ADS") {
            return "com.zenvalor.xegb.iapremoveads";
        }

        if (itemID == "iappack1" || itemID == "BADDIE_PACK_ID") {
            return "com.zenvalor.xegb.iappack1";
        }
        if (itemID == "iappack2" || itemID == "DEVIOUS_PACK_ID") {
            return "com.zenvalor.xegb.iappack2";
        }
        if (itemID == "iappack3" || itemID == "BIGBOSS_PACK_ID") {
            return "com.zenvalor.xegb.iappack3";
        }
        if (itemID == "iappack4" || itemID == "VILLAIN_PACK_ID") {
            return "com.zenvalor.xegb.iappack4";
        }
        if (itemID == "iappack5" || itemID == "RECAPTURE_ID") {
            return "com.zenvalor.xegb.iappack5";
        }
        if (itemID == "iappack6" || itemID == "SKIPRETRY_ID") {
            return "com.zenvalor.xegb.iappack6";
        }
        if (itemID == "iappack7" || itemID == "DOOMSDAY_ID") {
            return "com.zenvalor.xegb.iappack7";
        }
        if (itemID == "iappack8" || itemID == "MEGASCREAM_ID") {
            return "com.zenvalor.xegb.iappack8";
        }
        if (itemID == "iappack9" || itemID == "PRINCESSSHIELD_ID") {
            return "com.zenvalor.xegb.iappack9";
        }
        if (itemID == "iappack10" || itemID == "VALUEPACK1_ID") {
            return "com.zenvalor.xegb.iappack10";
        }
        if (itemID == "iappack11" || itemID == "VALUEPACK2_ID") {
            return "com.zenvalor.xegb.iappack11";
        }
        if (itemID == "iappack12" || itemID == "VALUEPACK3_ID") {
            return "com.zenvalor.xegb.iappack12";
        }

        return string.Empty;
    }

    /// <summary>
    /// Matches by substring, so it works on full product IDs and on short item IDs alike. The first
    /// match wins, and no match returns an empty string.
    /// </summary>
    public static string GetItemIDForProductId(string productIdentifier) {
        if (productIdentifier.Contains("iapdoubler")) {
            return "iapdoubler";
        }
        if (productIdentifier.Contains("iapunlockstages")) {
            return "iapunlockstages";
        }
        if (productIdentifier.Contains("iapunlockalltraps")) {
            return "iapunlockalltraps";
        }

        // Packs 10–12 are tested before pack 1 because "iappack10" contains "iappack1"; in the
        // other order, pack 10 would resolve to pack 1.
        if (productIdentifier.Contains("iappack10")) {
            return "iappack10";
        }
        if (productIdentifier.Contains("iappack11")) {
            return "iappack11";
        }
        if (productIdentifier.Contains("iappack12")) {
            return "iappack12";
        }

        if (productIdentifier.Contains("iappack1")) {
            return "iappack1";
        }
        if (productIdentifier.Contains("iappack2")) {
            return "iappack2";
        }
        if (productIdentifier.Contains("iappack3")) {
            return "iappack3";
        }
        if (productIdentifier.Contains("iappack4")) {
            return "iappack4";
        }
        if (productIdentifier.Contains("iappack5")) {
            return "iappack5";
        }
        if (productIdentifier.Contains("iappack6")) {
            return "iappack6";
        }
        if (productIdentifier.Contains("iappack7")) {
            return "iappack7";
        }
        if (productIdentifier.Contains("iappack8")) {
            return "iappack8";
        }
        if (productIdentifier.Contains("iappack9")) {
            return "iappack9";
        }

        if (productIdentifier.Contains("iapremoveads")) {
            return "iapremoveads";
        }

        return string.Empty;
    }

    private static void PurchaseAnalytics(string itemID) {
        Debug.Log("Purchase analytics " + itemID);
    }

    public static string GetLocalizedPriceForPurchaseID(string purchaseID) {
        string toReturn = "...";
        return toReturn;
    }

    private static int GetCostInCents(string purchaseID) {
        int priceCents = 0;
        string priceString = string.Empty;
        Debug.Log("Get cost in cents for purchase id " + purchaseID);
        priceString = GetLocalizedPriceForPurchaseID(purchaseID);
        Debug.Log("priceString " + priceString);
        // Multiplying by 100.1 rather than 100 lifts a product that lands just below a whole cent
        // past it before the int cast truncates; e.g. 1.99 × 100.1 = 199.199, which gives 199.
        priceCents = (int)(float.Parse(priceString, System.Globalization.NumberStyles.Currency) * 100.1f);
        return priceCents;
    }

    public static void PurchaseProduct(string itemID) {
        // Clears per-purchase state before a new order is built.
        currentSKU = itemID;
        googleOrderId = null;
        receiptData = null;
        DateTime startTm = new DateTime(1970, 1, 1);
        // DateTime ticks are 100 ns, so dividing by 10,000,000 gives whole seconds since the Unix
        // epoch. Order IDs below take the first ten digits of that count.
        long lis_startTm = (DateTime.UtcNow.Ticks - startTm.Ticks) / 10000000;
        BrivoRix.Unity3d.NtOrderInfo payInfo = new BrivoRix.Unity3d.NtOrderInfo();
        payInfo.productId = GetProductIDforItemID(itemID);
        string paychannel = BrivoRix.Unity3d.SdkU3d.getPayChannelByPid(payInfo.productId);
        UnityEngine.Debug.Log("=====paychannelbypid:" + paychannel);
        // Each known channel gets its own order-ID prefix followed by the time digits; any other
        // channel uses its own name as the prefix.
        if (paychannel == "wo_app") {
            payInfo.orderId = "woapp123456789" + System.Convert.ToString(lis_startTm).Substring(0, 10);
        } else if (paychannel == "play_telecom") {
            payInfo.orderId = "playco" + System.Convert.ToString(lis_startTm).Substring(0, 10);
        } else if (paychannel == "mm_10086" || paychannel == "g_10086") {
            // For these two channels, the channel reported by getChannelByImsiEx decides orderEtc,
            // orderChannel and the prefix.
            string channelname = BrivoRix.Unity3d.SdkU3d.getChannelByImsiEx();
            UnityEngine.Debug.Log("=====getChannelByImsiEx:" + channelname);
            if (channelname == "g_10086") {
                payInfo.orderEtc = "2";
                payInfo.orderChannel = "g_10086";
                payInfo.orderId = "g10086" + System.Convert.ToString(lis_startTm).Substring(0, 10);
            } else if (channelname == "mm_10086") {
                payInfo.orderEtc = "single";
                payInfo.orderChannel = "mm_10086";
                payInfo.orderId = "m10086" + System.Convert.ToString(lis_startTm).Substring(0, 10);
            }
        } else if (paychannel == studio) {
            // Orders on the studio channel need an ID issued by the server. The order is handed to
            // GenZenvalorOrder, and the method returns without calling ntCheckOrder here.
            iap.SendMessage("GenZenvalorOrder", payInfo);
            return;
        } else {
            payInfo.orderId = paychannel + System.Convert.ToString(lis_startTm).Substring(0, 10);
        }
        BrivoRix.Unity3d.SdkU3d.ntCheckOrder(payInfo);
    }

    /// <summary>
    /// Asks the server for an order ID and submits the order to SdkU3d only after the server
    /// accepts it.
    /// </summary>
    IEnumerator GenZenvalorOrder(BrivoRix.Unity3d.NtOrderInfo order) {
        BrivoRix.Unity3d.NtProduct product = BrivoRix.Unity3d.NtOrderInfo.getProduct(order.productId);
        if (product == null) {
            Debug.LogError("根据商品ID找不到商品信息");
            yield break;
        }
        string pName = globalData.chineseToUnicode(product.name); //需要转成UTF8编码在委托
        // Query parameters: u is the SdkU3d "UIN" property, n is the converted product name, and p
        // is the product price.
        string url = string.Format("{0}/GenOrder?u={1}&n={2}&p={3}", new object[] { globalData.serverurl, SdkU3d.getPropStr("UIN"), pName, product.price });
        Debug.Log("GenZenvalorOrder url=" + url);
        WWW www = new WWW(url);
        yield return www;
        if (string.IsNullOrEmpty(www.error)) {
            string result = www.text;
            Hashtable htResult = globalData.strToTable(result);
            // Only status s equal to 0 proceeds, with d taken as the order ID. Any other status,
            // or a missing key, ends without a log.
            if (htResult.ContainsKey("s") && System.Convert.ToInt32(htResult["s"]) == 0) {
                order.orderId = System.Convert.ToString(htResult["d"]);
                order.orderDesc = product.name;
                BrivoRix.Unity3d.SdkU3d.ntCheckOrder(order);
            }
        } else {
            UnityEngine.Debug.LogError(www.error);
        }
    }

    private static string googleOrderId = null;
    public static bool restoreDirty = false;
    private static bool purchaseDirty = false;

    // Various events
    public static void TransactionFailed(string error) {
        // Hides the loading indicator and shows the failure popup of whichever shop mainShop
        // selects.
        Debug.Log("PURCHASE FAILED " + error);
        Jive.iapLoading.SetActive(false);
        if (iap.mainShop) {
            iap.popup.ShowOn(Popup.Show.okay, true);
        } else {
            iap.popupExtras.ShowOn(PopupExtras.Show.storeActionFailed, string.Empty, string.Empty);
        }
    }

    // Receipt
    private static byte[] receiptData = null;

    /// <summary>
    /// Toggles each button component's enabled flag.
    /// </summary>
    private void EnableButtons(bool enable) {
        foreach (IAPButton button in buttons) {
            button.enabled = enable;
        }
    }

    private void BillingSupportedEvent() {
        Debug.Log("BillingSupported");
        LoadProducts();
    }

    private void BillingNotSupportedEvent(string error) {
        Debug.Log("BillingNotSupported: " + error);
        // Turns back on the buttons that Start disabled.
        EnableButtons(true);
    }

    private void QueryInventoryFailedEvent(string error) {
        Debug.Log("QueryInventoryFailed: " + error);
        // Turns back on the buttons that Start disabled.
        EnableButtons(true);
    }

    private void ConsumePurchaseFailedEvent(string error) {
    }

    /// <summary>
    /// True means the pack counts have not been replayed since the last reset. Both the replay and
    /// ApplyPurchase of anything but the three unlocks clear it.
    /// </summary>
    private static bool dataResetBeforeRestorePurchases = true;
    /// <summary>
    /// Entries 0–3 count purchases of packs 1–4; entries 4–7 are 0/1 flags for doubler, trap
    /// unlock, stage unlock and ad removal.
    /// </summary>
    private static int [] stocks = new int[8];

    public static bool hasDoubler {
        get {
            return stocks[4] != 0;
        }
    }

    public static bool hasUnlockTraps {
        get {
            return stocks[5] != 0;
        }
    }

    public static bool hasUnlockStages {
        get {
            return stocks[6] != 0;
        }
    }

    public static bool hasRemovedAds {
        get {
            return stocks[7] != 0;
        }
    }

    /// <summary>
    /// No bounds check: stockIndex must be in 0–7.
    /// </summary>
    public static bool HasStock(int stockIndex) {
        return (stocks[stockIndex] != 0);
    }

    private void PurchaseFailedEvent(string reason) {
        // When the store says a non-consumable is already owned, it is granted in restore mode
        // instead of failing. currentSKU holds a short item ID, which the substring lookup returns
        // unchanged.
        if (reason.ToLower().Contains("already owned") && !IsConsumable(currentSKU)) {
            Debug.Log("purchase failed apply purchase");
            ApplyPurchase(GetItemIDForProductId(currentSKU), true);
            currentSKU = string.Empty;
            Jive.iapLoading.SetActive(false);
        } else {
            TransactionFailed(reason);
        }
    }


    /// <summary>
    /// Grants an item. With restore true, as used by RestorePurchases and PurchaseFailedEvent, pack
    /// counters are not incremented, so replaying counts never inflates them; nothing is saved and
    /// no sound plays.
    /// </summary>
    public static void ApplyPurchase(string itemId, bool restore = false) {
        Debug.Log("Apply Purchase " + itemId);
        switch (itemId) {
            case "iappack1":
                // Currency is stored encoded: decode, add 1000, re-encode.
                Game.shekels = globalData.Encryptnum(globalData.Decryptionnum(Game.shekels) + 1000);
                if (!restore)
                    stocks[0]++;
                break;
            case "iappack2":
                Game.shekels = globalData.Encryptnum(globalData.Decryptionnum(Game.shekels) + 2200);
                if (!restore)
                    stocks[1]++;
                break;
            case "iappack3":
                Game.shekels = globalData.Encryptnum(globalData.Decryptionnum(Game.shekels) + 11000);
                Game.evilness = globalData.Encryptnum(globalData.Decryptionnum(Game.evilness) + 5);
                if (!restore)
                    stocks[2]++;
                break;
            case "iappack4":
                Game.evilness = globalData.Encryptnum(globalData.Decryptionnum(Game.evilness) + 12);
                if (!restore)
                    stocks[3]++;
                break;
            case "iappack5":
                // The recapture counter rises only when FlyingMonkey.Go reports success; the
                // recapture button is disabled for the night either way.
                if (FlyingMonkey.Go(true)) {
                    int times = PlayerPrefs.GetInt("Game_Recapture_Count");
                    ++times;
                    PlayerPrefs.SetInt("Game_Recapture_Count", times);
                }
                iap.recapture.Enable(false);
                iap.recapture.usedThisNight = true;
                break;
            case "iappack6":
                // Marks the current stage complete and saves before advancing, then restarts the
                // game scene on the next stage.
                SceneMeta.completed[Game.stage] = true;
                Persistent.Save();
                Game.stage++;
                iap.wipe.RestartGameScene(false);
                break;
            case "iappack7":
                PowerupStocks.stocks[0]++;
                break;
            case "iappack8":
                PowerupStocks.stocks[2]++;
                break;
            case "iappack9":
                PowerupStocks.stocks[1] += 1;
                break;
            case "iappack10":
                Game.shekels = globalData.Encryptnum(globalData.Decryptionnum(Game.shekels) + 1000);
                Game.evilness = globalData.Encryptnum(globalData.Decryptionnum(Game.evilness) + 10);
                PowerupStocks.stocks[0]++;
                PowerupStocks.stocks[2]++;
                PowerupStocks.stocks[1] += 1;
                break;
            case "iappack11":
                Game.shekels = globalData.Encryptnum(globalData.Decryptionnum(Game.shekels) + 3000);
                Game.evilness = globalData.Encryptnum(globalData.Decryptionnum(Game.evilness) + 20);
                PowerupStocks.stocks[0] = PowerupStocks.stocks[0] + 2;
                PowerupStocks.stocks[2] = PowerupStocks.stocks[2] + 2;
                PowerupStocks.stocks[1] = PowerupStocks.stocks[1] + 2;
                break;
            case "iappack12":
                Game.shekels = globalData.Encryptnum(globalData.Decryptionnum(Game.shekels) + 1000);
                Game.evilness = globalData.Encryptnum(globalData.Decryptionnum(Game.evilness) + 60);
                PowerupStocks.stocks[0] = PowerupStocks.stocks[0] + 3;
                PowerupStocks.stocks[2] = PowerupStocks.stocks[2] + 3;
                PowerupStocks.stocks[1] = PowerupStocks.stocks[1] + 3;
                break;
            case "iapdoubler":
                Game.shekelPickupDoubler = true;
                // Sets rather than adds, so repeated restores leave the flag at 1.
                stocks[4] = 1;
                break;
            case "iapunlockalltraps":
                TrapMeta.PurchaseAll();
                stocks[5] = 1;
                Challenge.ReportTrapUnlock();
                break;
            case "iapunlockstages":
                SceneMeta.CompleteAll();
                stocks[6] = 1;
                Challenge.ReportChapterUnlocked();
                break;
            case "iapremoveads":
                stocks[7] = 1;
                PlayerPrefs.SetInt("Game_Purchase_RemoveAds", 1);
                break;
            default:
                Debug.Log("YA DUN GOOF'D, IAP " + itemId + " DOES NOT EXIST");
                break;
        }
        // Any item except the three unlocks, including ad removal and unknown IDs, clears the
        // replay flag and blocks later pack replay.
        if (itemId != "iapdoubler" && itemId != "iapunlockalltraps" && itemId != "iapunlockstages")
            dataResetBeforeRestorePurchases = false;
        // Only fresh purchases save, play the purchase sound and show the spinner, if one is
        // assigned.
        if (!restore) {
            Persistent.Save();
            Audio.Play(Audio.audioIns.iapPurchased);
            if (iap && iap.purchasedSpinner) {
                iap.purchasedSpinner.SetActive(true);
            }
        }
    }

    public static void RestorePurchases() {
        // Pack counts are replayed only once per reset. For example, stocks[0] = 2 re-adds 2 ×
        // 1000 shekels, while the flag items below are re-applied on every call.
        if (dataResetBeforeRestorePurchases) {
            dataResetBeforeRestorePurchases = false;
            for (int i = 0; i < stocks[0]; i++) {
                ApplyPurchase("iappack1", true);
            }
            for (int i = 0; i < stocks[1]; i++) {
                ApplyPurchase("iappack2", true);
            }
            for (int i = 0; i < stocks[2]; i++) {
                ApplyPurchase("iappack3", true);
            }
            for (int i = 0; i < stocks[3]; i++) {
                ApplyPurchase("iappack4", true);
            }
        }

        if (stocks[4] != 0) {
            ApplyPurchase("iapdoubler", true);
        }
        if (stocks[5] != 0) {
            ApplyPurchase("iapunlockalltraps", true);
        }
        if (stocks[6] != 0) {
            ApplyPurchase("iapunlockstages", true);
        }
        if (stocks[7] != 0) {
            ApplyPurchase("iapremoveads", true);
        }
        Debug.Log("STOCKS iapdoubler=" + stocks[4] + " iapunlockalltraps=" + stocks[5] + " iapunlockstages=" + stocks[6]);

        restoreDirty = true;
        iap.LoadProducts();
        Persistent.Save();
        iap.popupExtras.ShowOn(PopupExtras.Show.restore, string.Empty, string.Empty);
    }

    public static bool canRestorePurchases {
        get {
            return dataResetBeforeRestorePurchases;
        }
    }

    public static void Read(BinaryReader r, int rf = 0) {
        // Must mirror Write: one bool, then the ints in index order. rf reads that many fewer
        // ints; e.g. rf = 1 reads seven, and stocks[7] keeps its current value.
        dataResetBeforeRestorePurchases = r.ReadBoolean();
        for (int i = 0; i < stocks.Length - rf; i++) {
            stocks[i] = r.ReadInt32();
        }
    }

    public static void Write(BinaryWriter w) {
        w.Write(dataResetBeforeRestorePurchases);
        for (int i = 0; i < stocks.Length; i++) {
            w.Write(stocks[i]);
        }
    }

    public static void ResetData() {
        // Only re-arms pack replay; the stocks themselves are left unchanged.
        dataResetBeforeRestorePurchases = true;
    }
}
