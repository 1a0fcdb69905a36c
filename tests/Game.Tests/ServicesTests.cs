/*
 * Runs the shop, sign-in, mail, gift code, sales package, ad, cloud save, support and info-page
 * widgets against the fixture server. Each widget tree is built by hand with Make and Go and wired
 * as the inspector would. Most tests call LogIn first and wait for globalData.numid; later
 * requests use the ids that login set. The constructor gives each test a fresh SDK uid and data
 * folder and loads an empty save, so gold and evilness start at new-game values. Failures are
 * produced by pointing serverurl at a free port or by using an unknown player id.
 */
using System;
using System.IO;
using BrivoRix.Unity3d;
using UnityEngine;
using Xunit;
using static ServerFixture;

// Jobs 13-17 against the game-server stand-in, the SDK stand-in and the ad stand-in.
[Collection("server")]
public class ServicesTests
{
    /// <summary>
    /// The counter together with the random suffix gives each test instance its own SDK uid, so
    /// server-side state such as claims and mail does not carry over.
    /// </summary>
    static int users;
    readonly ServerFixture server;

    public ServicesTests(ServerFixture server)
    {
        this.server = server;
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
        Environment.SetEnvironmentVariable("UNISDK_UID", "svc" + (++users) + "-" + Guid.NewGuid().ToString("N").Substring(0, 6));
        // Cleared here; only the exit-view test sets this variable.
        Environment.SetEnvironmentVariable("UNISDK_FEATURES", null);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Path.GetTempPath(), "svc-tests-" + Guid.NewGuid().ToString("N")));
        Host.Reset();
        globalData.serverurl = "0";
        Persistent.Load(false, 0, 0, 0, 0);      // a new install: no progress kept from earlier tests
    }

    // ---- helpers: the objects a scene would hold, wired as the inspector would ----
    static T Make<T>(string name, GameObject parent = null, bool active = true) where T : Component
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.parent = parent.transform;
        // The object is activated or left inactive before AddComponent, so a component on an
        // inactive object does not start until the test activates it after wiring its fields.
        go.SetActive(active);
        return go.AddComponent<T>();
    }

    static GameObject Go(string name, GameObject parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.parent = parent.transform;
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Gold and evilness are stored encrypted, so both are read through Decryptionnum.
    /// </summary>
    static int Gold() { return globalData.Decryptionnum(Game.shekels); }
    static int Evil() { return globalData.Decryptionnum(Game.evilness); }

    // The boot's part that services need (UniSDK level: product registration, SDK init and login
    // through the SDK stand-in and the server's Login and GetNubId), with audio and globalData kept.
    static void LogIn()
    {
        Host.BuildScene(() =>
        {
            GameObject a = Go("Audio");
            a.AddComponent<AudioSource>();
            Go("MusicSource", a).AddComponent<AudioSource>();
            a.AddComponent<Audio>();
            a.AddComponent<DontDestroy>();
            Make<globalData>("globalData").gameObject.AddComponent<DontDestroy>();
            Make<SdkU3dCallbackMessage>("Cube");
            Make<UniSDKLogin>("UniSDK");
        });
        // numid is cleared before waiting, so an id left from an earlier login cannot end the wait
        // early.
        globalData.numid = "";
        RunUntil(() => globalData.numid != "");
    }

    static PopupExtras Extras()
    {
        PopupExtras p = Make<PopupExtras>("PopupExtras");
        p.header = Make<UILabel>("header", p.gameObject);
        p.description = Make<UILabel>("desc", p.gameObject);
        // Seven popup groups, all inactive, indexed by PopupExtras.Show; tests check which one a
        // flow turns on.
        p.buttonGroups = new GameObject[7];
        for (int i = 0; i < 7; i++) p.buttonGroups[i] = Go("group" + i, p.gameObject, false);
        return p;
    }

    static IAP Shop()
    {
        GameObject referrer = Go("IAPLoadingReferrer");
        referrer.tag = "IAPLoadingReferrer";
        // Tagged as in the scene, with its loading object starting inactive.
        referrer.AddComponent<IAPLoadingReferrer>().loading = Go("loading", null, false);
        IAP iap = Make<IAP>("IAP");
        iap.buttons = new IAPButton[0];
        iap.popupExtras = Extras();
        iap.mainShop = false;
        // One frame so the shop has started before a purchase is made.
        Host.Step();
        return iap;
    }

    static void Buy(string item)
    {
        SecondConfirmButton ok = Make<SecondConfirmButton>("OK");
        ok.purchaseID = item;
        ok.SendMessage("OnClick");
        // Waits for the loading indicator to go away, then gives 5 more frames for the result to
        // apply.
        RunUntil(() => !Jive.iapLoading.activeSelf);
        Host.Run(5);
    }

    // ---- 13: purchase and restore ----
    [Fact]
    public void Purchase_BillingAnswersUnpaid_GrantsNothing()
    {
        LogIn();
        Shop();
        int gold = Gold();
        // Without PayNextOrder the order is created (GenOrder for this UIN) but not paid: gold
        // stays the same and no PayLog is sent for this aid.
        Buy("iappack1");
        Assert.Equal(gold, Gold());
        RunUntil(() => server.Served(r => r.StartsWith("GET /GenOrder?u=" + SdkU3d.getPropStr("UIN"))));
        Assert.False(server.Served(r => r.StartsWith("GET /PayLog") && r.Contains("r=" + globalData.aid)));
    }

    [Fact]
    public void Purchase_PaidInTest_GrantsAndRestoreReappliesStocks()
    {
        LogIn();
        IAP iap = Shop();
        int gold = Gold();
        // The next order is paid, so pack 1 adds 1000 gold and a PayLog is recorded for this aid.
        SdkU3d.PayNextOrder = true;
        Buy("iappack1");
        Assert.Equal(gold + 1000, Gold());
        RunUntil(() => server.Served(r => r.StartsWith("GET /PayLog") && r.Contains("r=" + globalData.aid)));

        // After the purchase state is cleared, restore applies the pack once more (gold + 2000 in
        // total) and shows the restore group.
        IAP.ResetData();
        Make<RestorePurchasesButton>("Restore").SendMessage("OnClick");
        Assert.Equal(gold + 2000, Gold());
        Assert.True(iap.popupExtras.buttonGroups[(int)PopupExtras.Show.restore].activeSelf);
    }

    [Fact]
    public void Purchase_OrderRequestFails_StoreFailurePopupAfterWait()
    {
        LogIn();
        IAP iap = Shop();
        IAPButton buy = Make<IAPButton>("Buy");
        buy.purchaseID = "iappack2";
        globalData.secondConfirm = "false";
        // The order request goes to a free port and fails. Loading is still up after 29 s and gone
        // by 31 s, and the store-failure group is shown.
        globalData.serverurl = "http://127.0.0.1:" + ServerFixture.FreePort();
        buy.SendMessage("OnClick");
        Host.RunFor(29);
        Assert.True(Jive.iapLoading.activeSelf);
        Host.RunFor(2);
        Assert.False(Jive.iapLoading.activeSelf);
        Assert.True(iap.popupExtras.buttonGroups[(int)PopupExtras.Show.storeActionFailed].activeSelf);
    }

    // ---- 14: sign-in, mail, gift code, sales package ----
    [Fact]
    public void SignIn_FetchShowClaimToday_OnlyOnce()
    {
        LogIn();
        // The panel and its five day groups are built inactive; each group has an icon sprite, a
        // num label and a SignInApply button wired to the shared description and icon.
        SignIn panel = Make<SignIn>("SignIn", null, false);
        panel.theme = Make<UILabel>("theme", panel.gameObject);
        panel.time = Make<UILabel>("time", panel.gameObject);
        panel.desc = Make<UILabel>("desc", panel.gameObject);
        panel.buttonGroups = new GameObject[5];
        SignInIcon icon = Make<SignInIcon>("SignInIcon", null, false);
        icon.signIn = panel.gameObject;
        icon.exclamation = Go("mark", null, false);
        icon.salesPackage = Make<salesPackage>("salesPackage", null, false).gameObject;
        icon.mailBox = Make<MailBox>("MailBox", null, false).gameObject;
        for (int i = 0; i < 5; i++)
        {
            GameObject g = panel.buttonGroups[i] = Go("day" + i, panel.gameObject);
            Make<UISprite>("icon", g);
            Make<UILabel>("num", g);
            SignInApply apply = Make<SignInApply>("Button", g);
            apply.tick = Go("tick", g);
            apply.flash = Go("flash", g);
            apply.desc = panel.desc;
            apply.signInIcon = icon.gameObject;
        }
        // "old" marks the list before fetching, so the wait ends once a fetch replaces it.
        globalData.signList = "old";
        icon.gameObject.SetActive(true);
        RunUntil(() => globalData.signList != "old");
        // The mark shows while there is a day to claim.
        Assert.True(icon.exclamation.activeSelf);

        icon.SendMessage("OnClick");
        RunUntil(() => panel.gameObject.activeSelf);
        // Day 0 shows a reward of 500, and today's button flashes.
        Assert.Equal("500", panel.buttonGroups[0].transform.Find("num").GetComponent<UILabel>().text);
        SignInApply today = panel.buttonGroups[0].transform.Find("Button").GetComponent<SignInApply>();
        Assert.True(today.flash.activeSelf);

        int gold = Gold();
        today.SendMessage("OnClick");
        RunUntil(() => today.tick.activeSelf);
        // The claim adds exactly the 500 shown.
        Assert.Equal(gold + 500, Gold());
        Assert.Equal("今天已领取奖励, 请明天再来", panel.desc.text);
        RunUntil(() => !icon.exclamation.activeSelf);   // refetched: nothing left to claim today

        today.SendMessage("OnClick");                    // a second claim the same day
        Host.Run(60);
        // The second claim on the same day leaves gold unchanged after 60 frames.
        Assert.Equal(gold + 500, Gold());
    }

    [Fact]
    public void SignIn_ServerErrorKeepsList_RequestFailureShowsNetworkError()
    {
        LogIn();
        SignInIcon icon = Make<SignInIcon>("SignInIcon", null, false);
        icon.exclamation = Go("mark", null, false);
        // An unknown aid gets an error reply from the server, and the stored list stays "old".
        globalData.aid = "nobody";
        globalData.signList = "old";
        icon.gameObject.SetActive(true);
        RunUntil(() => server.Served(r => r.StartsWith("GET /ContiSign?u=nobody")));
        Host.Run(10);
        Assert.Equal("old", globalData.signList);

        globalData.serverurl = "http://127.0.0.1:" + ServerFixture.FreePort();
        // Turning the icon off and on runs the fetch again; with the free port the request fails
        // and the list is set to "err".
        icon.gameObject.SetActive(false);
        icon.gameObject.SetActive(true);
        RunUntil(() => globalData.signList == "err");
    }

    MailContent MailView(GameObject confirm, out ToMailConfirmButton receive)
    {
        // Builds the mail view inactive. Its text list writes into the content label; it has
        // paging buttons and six reward groups, each with a num label, assigned in order to gold,
        // soul, missile, megascream, pshield and doublebuff. The receive button is linked to the
        // given confirm object.
        MailContent c = Make<MailContent>("MailContent", null, false);
        UITextList list = c.gameObject.AddComponent<UITextList>();
        list.textLabel = c.content = Make<UILabel>("content", c.gameObject);
        c.sender = Make<UILabel>("sender", c.gameObject);
        c.time = Make<UILabel>("time", c.gameObject);
        c.theme = Make<UILabel>("theme", c.gameObject);
        c.page = Make<UILabel>("page", c.gameObject);
        c.btn_left = Make<MailContentSelect>("left", c.gameObject);
        c.btn_right = Make<MailContentSelect>("right", c.gameObject);
        GameObject[] rewards = new GameObject[6];
        for (int i = 0; i < 6; i++) Make<UILabel>("num", rewards[i] = Go("reward" + i, c.gameObject));
        c.gold = rewards[0]; c.soul = rewards[1]; c.missile = rewards[2]; c.megascream = rewards[3]; c.pshield = rewards[4]; c.doublebuff = rewards[5];
        receive = Make<ToMailConfirmButton>("ReceiveButton", c.gameObject);
        receive.gameObject.AddComponent<UISprite>();
        receive.mailContent = c.gameObject;
        receive.mailConfirm = confirm;
        receive.confirmTitle = Make<UILabel>("title", confirm);
        receive.confirmContent = Make<UILabel>("content", confirm);
        receive.confirmButton = confirm.AddComponent<MailConfirmButton>();
        return c;
    }

    [Fact]
    public void Mail_FetchListPageReadClaim_SecondClaimFails()
    {
        LogIn();
        MailBox box = Make<MailBox>("MailBox", null, false);
        box.header = Make<UILabel>("header", box.gameObject);
        box.desc = Make<UILabel>("desc", box.gameObject);
        box.page = Make<UILabel>("page", box.gameObject);
        box.leftButton = Go("left", box.gameObject);
        MailPage right = Make<MailPage>("right", box.gameObject);
        box.rightButton = right.gameObject;
        right.style = MailPage.Style.Right;
        right.page = box.page;
        ToMailConfirmButton receive;
        MailContent content = MailView(Go("MailConfirm", null, false), out receive);
        // The box and its right-page button share one array of five mail groups.
        box.buttonGroups = right.buttonGroups = new GameObject[5];
        for (int i = 0; i < 5; i++)
        {
            GameObject g = box.buttonGroups[i] = Go("mail" + i, box.gameObject);
            Make<UILabel>("title", g);
            Make<UILabel>("time", g);
            ToMailContentButton open = Make<ToMailContentButton>("Button", g);
            open.mailContent = content;
            open.button = receive;
        }
        MailIcon icon = Make<MailIcon>("MailIcon", null, false);
        icon.mailBox = box.gameObject;
        icon.exclamation = Go("mark", null, false);
        icon.signIn = Make<SignIn>("SignIn", null, false).gameObject;
        icon.salesPackage = Make<salesPackage>("salesPackage", null, false).gameObject;
        receive.mailIcon = icon.gameObject;
        globalData.mailList = "";
        icon.gameObject.SetActive(true);
        RunUntil(() => globalData.mailList != "");
        Assert.True(icon.exclamation.activeSelf);
        string mails = globalData.mailList;
        // Keeping only the text before the first comma leaves one mail, so the page label is
        // hidden.
        globalData.mailList = mails.Substring(0, mails.IndexOf(','));   // one mail: no pages
        box.gameObject.SetActive(true);
        Assert.False(box.page.gameObject.activeSelf);
        box.gameObject.SetActive(false);
        globalData.mailList = mails;

        icon.SendMessage("OnClick");
        RunUntil(() => box.gameObject.activeSelf);
        // The full list takes two pages. On page 2, group 2 is hidden because that page holds
        // fewer mails.
        Assert.Equal("1/2", box.page.text);
        Assert.True(box.page.gameObject.activeSelf && box.rightButton.activeSelf);
        Assert.Equal("欢迎来到魔王城堡", box.buttonGroups[0].transform.Find("title").GetComponent<UILabel>().text);
        right.SendMessage("OnClick");
        Assert.Equal("2/2", box.page.text);
        Assert.False(box.buttonGroups[2].activeSelf);
        box.gameObject.SetActive(false);
        box.gameObject.SetActive(true);                  // back to page 1

        box.buttonGroups[0].transform.Find("Button").SendMessage("OnClick");
        Assert.Equal("欢迎来到魔王城堡", content.theme.text);
        // The first mail's reward shows 1000 gold; claiming it adds 1000 gold and 10 evilness.
        Assert.Equal("1000", content.gold.transform.Find("num").GetComponent<UILabel>().text);
        int gold = Gold(), evil = Evil();
        receive.SendMessage("OnClick");
        RunUntil(() => receive.mailConfirm.activeSelf);
        Assert.Equal("已成功领取", receive.confirmTitle.text);
        Assert.Equal(gold + 1000, Gold());
        Assert.Equal(evil + 10, Evil());

        receive.mailConfirm.SetActive(false);
        box.buttonGroups[0].transform.Find("Button").SendMessage("OnClick");   // the same mail, from the old list
        receive.SendMessage("OnClick");
        RunUntil(() => receive.mailConfirm.activeSelf);
        // The repeat claim is refused and gold stays the same.
        Assert.Equal("领取失败", receive.confirmTitle.text);
        Assert.Equal(gold + 1000, Gold());
    }

    [Fact]
    public void MailContent_NextMailOpensOnPageOne_ValuesWithColonAndComma()
    {
        ToMailConfirmButton receive;
        MailContent c = MailView(Go("MailConfirm", null, false), out receive);
        // With a height of 1, each line gets its own page, so the two-line message "1\n2" becomes
        // 2/2 after one right click.
        c.GetComponent<UITextList>().maxHeight = 1;     // a line a page
        c.btn_left.mailContent = c.btn_right.mailContent = c;
        c.btn_right.style = MailContentSelect.Style.Right;
        c.mail = "{\"sn\": 1, \"sender\": \"a\", \"time\": 0, \"head\": \"one\", \"msg\": \"1\\n2\"}";
        c.gameObject.SetActive(true);
        Host.Step();
        c.btn_right.SendMessage("OnClick");
        Assert.Equal("2/2", c.page.text);
        c.gameObject.SetActive(false);

        // The head contains a colon and the message a comma; opening this mail again starts on
        // page 1 with left hidden, the head kept whole, and 100 gold read.
        c.mail = "{\"sn\": 2, \"sender\": \"a\", \"time\": 0, \"head\": \"Closed: 02:00\", \"msg\": \"1\\n2, sorry\", \"gold\": 100}";
        c.gameObject.SetActive(true);
        Assert.Equal("1/2", c.page.text);
        Assert.False(c.btn_left.gameObject.activeSelf);
        Assert.Equal("Closed: 02:00", c.theme.text);
        Assert.Equal("100", c.gold.transform.Find("num").GetComponent<UILabel>().text);
    }

    GiftExchange Gift()
    {
        GiftExchange g = Make<GiftExchange>("GiftExchange");
        g.desc = Make<UILabel>("desc", g.gameObject);
        g.codeLabel = Make<UILabel>("code", g.gameObject);
        g.giftCode = Go("GiftCode");
        // The confirm popup starts inactive; a successful redeem turns it on.
        g.mailConfirm = Go("MailConfirm", null, false);
        g.confirmButton = g.mailConfirm.AddComponent<MailConfirmButton>();
        g.confirmTitle = Make<UILabel>("title", g.mailConfirm);
        g.confirmContent = Make<UILabel>("content", g.mailConfirm);
        return g;
    }

    static void Redeem(GiftExchange g, string code)
    {
        // The prompt text is restored and the popup hidden, so the wait ends on whichever changes:
        // the popup appearing or desc being rewritten.
        g.desc.text = "请输入兑换码";
        g.mailConfirm.SetActive(false);
        g.codeLabel.text = code;
        g.SendMessage("OnClick");
        RunUntil(() => g.mailConfirm.activeSelf || g.desc.text != "请输入兑换码");
    }

    [Fact]
    public void GiftCode_Redeem_ThenEachErrorShown()
    {
        LogIn();
        GiftExchange g = Gift();
        int gold = Gold();
        Redeem(g, "CASTLE2024");
        // A valid code adds 2000 gold, shows the success title and hides the code entry.
        Assert.Equal(gold + 2000, Gold());
        Assert.Equal("已成功领取", g.confirmTitle.text);
        Assert.False(g.giftCode.activeSelf);

        // Redeeming again, a wrong code and an expired code each write their own message to desc,
        // and gold does not change.
        Redeem(g, "CASTLE2024");
        Assert.Equal("已经领取过该礼包", g.desc.text);
        Redeem(g, "NOSUCHCODE");
        Assert.Equal("兑换码错误", g.desc.text);
        Redeem(g, "SPRING2013");
        Assert.Equal("兑换码失效", g.desc.text);
        Assert.Equal(gold + 2000, Gold());

        g.desc.text = "请输入兑换码";                   // empty code: nothing is sent
        g.codeLabel.text = "";
        g.SendMessage("OnClick");
        Host.Run(60);
        Assert.Equal("请输入兑换码", g.desc.text);
    }

    [Fact]
    public void GiftCode_UsedByAnother_UnknownPlayer_NoServer()
    {
        LogIn();
        GiftExchange g = Gift();
        Redeem(g, "VIP8888");                           // single use: whoever comes first
        string first = globalData.numid;
        // A new uid and a fresh SDK login give a second player with a different numid, who then
        // tries the single-use code.
        Environment.SetEnvironmentVariable("UNISDK_UID", "svc-other-" + Guid.NewGuid().ToString("N"));
        globalData.numid = "";
        SdkU3d.ntLogin();
        RunUntil(() => globalData.numid != "");
        Assert.NotEqual(first, globalData.numid);
        Redeem(g, "VIP8888");
        Assert.Equal("兑换码已被使用", g.desc.text);

        // An unknown numid gets the server's own message; a free port gets the network-error
        // message instead.
        globalData.numid = "nobody";
        Redeem(g, "CASTLE2024");
        Assert.Equal("魔王不在家, 请稍后再试", g.desc.text);
        globalData.serverurl = "http://127.0.0.1:" + ServerFixture.FreePort();
        Redeem(g, "CASTLE2024");
        Assert.Equal("网络异常, 请稍后重试", g.desc.text);
    }

    [Fact]
    public void SalesPackage_FreeFirstPack_ThenValuePackThroughPurchase()
    {
        LogIn();
        Shop();
        // The sales package is built inactive; its button has its own loading object and confirm
        // popup.
        salesPackage sales = Make<salesPackage>("salesPackage", null, false);
        packageButton button = Make<packageButton>("Button", sales.gameObject);
        button.salesPackage = sales.gameObject;
        button.iapLoading = Go("loading", null, false);
        button.mailConfirm = Go("MailConfirm", null, false);
        button.confirmButton = button.mailConfirm.AddComponent<MailConfirmButton>();
        button.confirmTitle = Make<UILabel>("title", button.mailConfirm);
        button.confirmContent = Make<UILabel>("content", button.mailConfirm);
        PackageIcon icon = Make<PackageIcon>("PackageIcon", null, false);
        icon.salesPackage = sales.gameObject;
        icon.exclamation = Go("mark", null, false);
        icon.mailBox = Make<MailBox>("MailBox", null, false).gameObject;
        icon.signIn = Make<SignIn>("SignIn", null, false).gameObject;
        globalData.secondConfirm = "false";
        icon.gameObject.SetActive(true);
        // The mark shows once the icon's fetch finds a package.
        RunUntil(() => icon.exclamation.activeSelf);

        icon.SendMessage("OnClick");
        RunUntil(() => sales.gameObject.activeSelf);
        Assert.True(sales.isShow);
        int gold = Gold(), evil = Evil();
        button.SendMessage("OnClick");                   // f = 0: the free first pack
        RunUntil(() => button.mailConfirm.activeSelf);
        Assert.Equal(gold + 1000, Gold());
        // The free pack adds 1000 gold and 5 evilness, and the package is no longer shown.
        Assert.Equal(evil + 5, Evil());
        Assert.False(sales.isShow);

        button.mailConfirm.SetActive(false);
        // "old" marks the list, so the wait below ends only after the icon refetches it.
        globalData.packageList = "old";
        icon.SendMessage("OnClick");                     // f = 1: value pack 1 through the purchase path
        RunUntil(() => sales.gameObject.activeSelf && globalData.packageList != "old");
        // This pack goes through a paid order and adds another 1000 gold and 10 evilness, giving
        // totals of + 2000 and + 15.
        SdkU3d.PayNextOrder = true;
        button.SendMessage("OnClick");
        RunUntil(() => button.mailConfirm.activeSelf);
        Assert.Equal("已成功购买", button.confirmTitle.text);
        Assert.Equal(gold + 2000, Gold());
        Assert.Equal(evil + 15, Evil());
    }

    // ---- 15: rewarded ad ----
    [Fact]
    public void WatchAd_CompletedGivesEvilness_SkippedDoesNot()
    {
        LogIn();
        // The button stays inactive until its collider, ButtonDown, label and empty label and
        // sprite arrays are in place.
        WatchAdsButton ad = Make<WatchAdsButton>("WatchAds", null, false);
        ad.gameObject.AddComponent<BoxCollider>();
        ad.gameObject.AddComponent<ButtonDown>();
        ad.textLabel = Make<UILabel>("label", ad.gameObject);
        ad.labels = new UILabel[0];
        ad.sprites = new UISprite[0];
        ad.gameObject.SetActive(true);
        Host.RunFor(3.5f);                               // the button asks the ad SDK every 3 s
        int evil = Evil();
        ad.SendMessage("OnClick");
        // A completed ad adds 50 evilness.
        Assert.Equal(evil + 50, Evil());

        // Makes the next video skip; the flag is cleared right after the click, so only that one
        // video is affected.
        ApplifierImpactMobile.skipVideo = true;
        Host.Step();                                     // the label shows the last ask's answer
        RunUntil(() => ad.textLabel.text == "watch");   // asked again: the next ask is 3 s away
        ad.SendMessage("OnClick");
        ApplifierImpactMobile.skipVideo = false;
        Host.Step();
        Assert.Equal("wait", ad.textLabel.text);         // the video was shown, and skipped
        Assert.Equal(evil + 50, Evil());
    }

    // ---- 16: cloud save ----
    [Fact]
    public void CloudSave_UploadThenRestoreOnNewInstall()
    {
        LogIn();
        // Three completed stages are saved and then sent as a record; the wait checks the
        // SaveRecord request for this aid with c=3.
        SceneMeta.completed[0] = SceneMeta.completed[1] = SceneMeta.completed[2] = true;
        Persistent.Save();
        GameObject.Find("globalData").SendMessage("sendRecord");
        RunUntil(() => server.Served(r => r.StartsWith("POST /SaveRecord?u=" + globalData.aid + "&") && r.Contains("&c=3&")));

        Persistent.ResetData();                          // a new install of the same account
        Persistent.aid = "none";
        PlayerPrefs.SetInt("serverData", 0);
        // After the reset no stages are completed, so the 3 checked at the end can only come from
        // the server.
        Assert.Equal(0, SceneMeta.countCompleted);
        StartButton start = Make<StartButton>("Start");
        start.popup = Extras();
        // Start finds the server's record and shows the serverData group with its progress text;
        // the ServerData button then applies it, giving 3 completed stages.
        start.SendMessage("OnClick");
        RunUntil(() => start.popup.buttonGroups[(int)PopupExtras.Show.serverData].activeSelf);
        Assert.StartsWith("存档进度: 关卡完成数3", start.popup.description.text);

        Make<ServerDataButton>("ServerData").SendMessage("OnClick");
        Assert.Equal(3, SceneMeta.countCompleted);
    }

    // ---- 17: support, agreement pages, news, exit ----
    [Fact]
    public void Support_TokenOpensUrl_OtherChannelsShowMail()
    {
        LogIn();
        LinkButton link = Make<LinkButton>("Support");
        link.popup = Extras();
        int opened = Host.OpenedUrls.Count;
        link.SendMessage("OnClick");
        Assert.Equal(opened, Host.OpenedUrls.Count);     // the click does not hold the frame for the reply
        RunUntil(() => Host.OpenedUrls.Count > opened);
        // The opened URL carries a 32-digit hex token.
        Assert.Matches("^https://.*token=[0-9a-f]{32}&", Host.OpenedUrls[Host.OpenedUrls.Count - 1]);

        // On another login channel the click opens no URL and puts the support mail text in the
        // popup description.
        globalData.login_channel = "wo_app";
        link.SendMessage("OnClick");
        Assert.Equal("客服邮箱: support@mail.example", link.popup.description.text);
    }

    [Fact]
    public void UserAgreementPages_News_ExitView()
    {
        Directory.CreateDirectory(Path.Combine(Application.dataPath, "assets"));
        // Joining 30 null strings with CRLF gives 30 empty lines, which is 3 pages at 14 lines
        // each (14, 14 and 2).
        File.WriteAllText(Path.Combine(Application.dataPath, "assets", "userproto.txt"), string.Join("\r\n", new string[30]));
        UserProto proto = Make<UserProto>("UserProto", null, false);
        UITextList list = proto.gameObject.AddComponent<UITextList>();
        list.textLabel = Make<UILabel>("text", proto.gameObject);
        list.textLabel.transform.localScale = new Vector3(1, 10, 1);
        list.maxHeight = 140;                            // 14 lines a page: 30 lines = 3 pages
        proto.page = Make<UILabel>("page", proto.gameObject);
        proto.btn_left = Make<ProtoSelect>("left", proto.gameObject);
        proto.btn_right = Make<ProtoSelect>("right", proto.gameObject);
        proto.btn_right.style = ProtoSelect.Style.Right;
        proto.btn_left.userProto = proto.btn_right.userProto = proto;
        proto.ShowOn();
        Host.Step();
        Assert.Equal("1/3", proto.page.text);
        // On page 1 the left button is hidden; two right clicks reach 3/3, where the right button
        // is hidden.
        Assert.False(proto.btn_left.gameObject.activeSelf);
        proto.btn_right.SendMessage("OnClick");
        proto.btn_right.SendMessage("OnClick");
        Assert.Equal("3/3", proto.page.text);
        Assert.False(proto.btn_right.gameObject.activeSelf);

        Transform b1 = Go("b1").transform, b2 = Go("b2").transform;
        NewsButton nb = Make<NewsButton>("News", null, false);
        GameObject news = nb.gameObject;
        news.transform.position = new Vector3(0, 7, 0);
        nb.b1 = b1; nb.b2 = b2;
        news.SetActive(true);
        Host.Step();
        // After one frame, b2 has moved to the news button's height of 7 and the news object has
        // been destroyed, which Unity's == null reports.
        Assert.Equal(7f, b2.position.y);
        Assert.True(news == null);

        Make<SdkU3dCallbackMessage>("Cube");
        // The callback object is registered as the SDK's callback module, and the feature variable
        // turns on the exit view; the PopupExit click ends with a quit request.
        SdkU3d.setCallbackModule("Cube");
        Environment.SetEnvironmentVariable("UNISDK_FEATURES", "FEATURE_EXIT_VIEW");
        Make<PopupExit>("Exit").SendMessage("OnClick");
        Assert.True(Host.QuitRequested);
    }
}
